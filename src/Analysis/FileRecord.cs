/*
 * Reads and writes one pipe-separated line of seven fields (the two entry ids, ratio, three flags
 * and a name) into a record. The parsing constructor and Serialize use the same field order, and
 * SwapSides rewrites a loaded record in place.
 */
using System;
using DupeTrooper;

namespace Analysis
{
    sealed class FileRecord
    {
        internal System.Int64 FirstId;
        internal System.Int64 SecondId;
        internal double Ratio;
        internal bool IsIdentical;
        internal bool IsTagMatch;
        internal bool IsMarked;
        internal System.String Name = EmbeddedStringTable.ReadString(1096);

        internal FileRecord()
        {
        }

        /// <summary>
        /// Fields are read by position, so a name containing '|' would shift IsMarked to the wrong
        /// part.
        /// </summary>
        internal FileRecord(System.String line)
        {
            String[] parts = line.Split('|');
            this.FirstId = System.Int64.Parse(parts[0]);
            this.SecondId = System.Int64.Parse(parts[1]);
            this.Ratio = System.Double.Parse(parts[2]);
            this.IsIdentical = parts[3] == EmbeddedStringTable.ReadString(1105);
            this.IsTagMatch = parts[4] == EmbeddedStringTable.ReadString(1105);
            this.Name = parts[5];
            this.IsMarked = parts[6] == EmbeddedStringTable.ReadString(1105);
        }

        internal System.String Serialize()
        {
            // A set flag is written as the text the parsing constructor compares with, and a clear
            // one as '0', in the same order the parsing constructor reads them.
            return (FirstId.ToString() + '|' + SecondId.ToString() + '|' + Ratio.ToString()
                + '|' + ((IsIdentical)?(EmbeddedStringTable.ReadString(1105)):("0")) + '|' + ((IsTagMatch)?(EmbeddedStringTable.ReadString(1105)):("0")) + '|' + Name
                + '|' + ((IsMarked)?(EmbeddedStringTable.ReadString(1105)):("0")));
        }

        internal void SwapSides()
        {
            // Swaps FirstId and SecondId through a temporary copy.
            System.Int64 firstId = FirstId;
            FirstId = SecondId;
            SecondId = firstId;
            // These three Replace calls swap two substrings, using a third string as a placeholder
            // so the first replacement is not undone by the second.
            Name = Name.Replace(EmbeddedStringTable.ReadString(1069), EmbeddedStringTable.ReadString(1076));
            Name = Name.Replace(EmbeddedStringTable.ReadString(1083), EmbeddedStringTable.ReadString(1069));
            Name = Name.Replace(EmbeddedStringTable.ReadString(1076), EmbeddedStringTable.ReadString(1083));
        }
    }
}
