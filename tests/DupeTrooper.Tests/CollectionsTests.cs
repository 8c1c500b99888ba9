/*
 * Tests the program's own collection types against short sequences of adds, lookups and removes.
 * Each test builds a fresh instance, so no state is shared between facts. The checks cover counts,
 * lookups in both directions, the order values come back in, and which repeated or missing entries
 * raise an exception and which are quietly accepted.
 */
using System;
using System.Collections.Generic;
using DupeTrooper;
using Xunit;

public class CollectionsTests
{
    [Fact]
    public void IndexedStringListNumbersTextsFromOneAndReusesTheFirstNumber()
    {
        var list = new IndexedStringList();
        Assert.Equal(1, list.AddIfNotPresent("a"));
        Assert.Equal(2, list.AddIfNotPresent("b"));
        // Re-adding "a" returns 1 again rather than a new 3, so numbering starts at 1 and a text
        // keeps the number it was given first.
        Assert.Equal(1, list.AddIfNotPresent("a"));
        Assert.Equal("b", list[2]);
        // Only numbers 1 and 2 were handed out, so reading number 3 throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => list[3]);
    }

    [Fact]
    public void ValueSearchableDictionaryRemovesFromBothMapsAndRefusesRepeats()
    {
        var map = new ValueSearchableDictionary<int, string>();
        map.Add(1, "a");
        map.Add(2, "b");
        map.Add(3, "c");

        // A repeated key and a repeated value are both refused with ArgumentException, and the
        // checks that follow show neither failed add left a trace: Count stays 3.
        Assert.Throws<ArgumentException>(() => map.Add(1, "x"));
        Assert.Throws<ArgumentException>(() => map.Add(4, "a"));
        Assert.Equal(3, map.Count);
        Assert.False(map.ContainsValue("x"));
        Assert.False(map.ContainsKey(4));

        // Removing by key must also clear the value side, and removing by value must clear the key
        // side; afterwards only 3 → "c" is left.
        map.RemoveByKey(1);
        Assert.False(map.ContainsValue("a"));
        map.RemoveByValue("b");
        Assert.False(map.ContainsKey(2));
        Assert.Equal(1, map.Count);
        Assert.Equal(3, map.KeyOf("c"));
        // Removing a key or value that is already gone throws rather than being ignored.
        Assert.Throws<ArgumentException>(() => map.RemoveByKey(1));
        Assert.Throws<ArgumentException>(() => map.RemoveByValue("b"));
    }

    [Fact]
    public void DualKeyDictionaryCountsPairsAndRefusesRepeatedOrMissingOnes()
    {
        var map = new DualKeyDictionary<int, string, double>();
        map.Add(1, "a", 1.5);
        map.Add(1, "b", 2.5);
        // The whole pair (1, "a") is the key: sharing 1 with (1, "b") is allowed, but repeating
        // both parts throws.
        Assert.Throws<ArgumentException>(() => map.Add(1, "a", 9));
        Assert.Equal(2, map.Count);

        map.Remove(1, "a");
        Assert.Equal(1, map.Count);
        Assert.False(map.Contains(1, "a"));
        Assert.Equal(2.5, map.Value(1, "b"));
        Assert.Throws<ArgumentException>(() => map.Remove(1, "a"));
        // Reading a pair that was never added throws instead of returning a default.
        Assert.Throws<ArgumentException>(() => map.Value(2, "b"));
    }

    [Fact]
    public void MultiValueDictionaryCountsDistinctValuesThroughAddAndRemoveKey()
    {
        var map = new MultiValueDictionary<long, string>();
        map.Add(1, "x");
        // The second "x" under key 1 is kept once, so Count is 3 for x, y and z, and ValueOf(1)
        // lists x then y in the order they were added.
        map.Add(1, "x");
        map.Add(1, "y");
        map.Add(2, "z");
        Assert.Equal(3, map.Count);
        Assert.Equal(new[] { "x", "y" }, map.ValueOf(1));

        map.RemoveKey(1);
        // Removing key 7, which was never added, throws nothing, and Count drops from 3 to 1
        // because key 1 held two values.
        map.RemoveKey(7);
        Assert.Equal(1, map.Count);
        Assert.False(map.ContainsKey(1));
        Assert.Equal(new long[] { 2 }, map.Keys);
    }

    [Fact]
    public void LinkedStringReadsThroughRelinkedNodes()
    {
        var text = new LinkedString("abcdef");
        // head is the node for "a", so b is the "b" node and e, three steps on, is the "e" node;
        // pointing b at e skips "c" and "d".
        var b = text.head.nextNode;
        var e = b.nextNode.nextNode.nextNode;
        b.nextNode = e;

        Assert.Equal("abef", text.ToString());
        // A null start begins at head, so length 2 gives "ab"; from b, length 10 runs past the end
        // and stops there, giving "bef".
        Assert.Equal("ab", text.Substring(null, 2));
        Assert.Equal("bef", text.Substring(b, 10));
        Assert.Equal("", new LinkedString("").ToString());
    }
}
