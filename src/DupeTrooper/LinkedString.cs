/*
 * Builds a chain of character nodes from a string, each with two forward links set equal:
 * nextNode, which other code may relink, and nextNodeOriginal, which keeps input order. ToString
 * and Substring walk nextNode, so they show any relinking.
 */
namespace DupeTrooper
{
    using System.Text;

    public sealed class LinkedString
    {

        // Represent a node.
        public sealed class LinkedStringNode
        {
            public char letter;
            public LinkedStringNode nextNode;
            /// <summary>
            /// Only the constructor sets this, so it keeps the input order after nextNode changes.
            /// </summary>
            public LinkedStringNode nextNodeOriginal;

            public override string ToString()
            {
                return letter.ToString();
            }
        }


        public LinkedStringNode head;

        public LinkedString(string input)
        {
            LinkedStringNode prev = null;
            for (var i = 0; i < input.Length; i++)
            {
                var currentNode = new LinkedStringNode()
                {
                    letter = input[i],
                };

                // An empty input leaves head null, so ToString and Substring then return an empty
                // string.
                if (prev == null)
                    head = currentNode;
                else
                {
                    prev.nextNode = currentNode;
                    prev.nextNodeOriginal = currentNode;
                }

                prev = currentNode;
            }
        }

        // Return the linked list data as a string.
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            var current = head;
            while (current != null)
            {
                sb.Append(current.letter);
                current = current.nextNode;
            }

            return sb.ToString();
        }


        public string Substring(LinkedStringNode start, int length)
        {
            StringBuilder sb = new StringBuilder();
            // A null start reads from head; for "abc", Substring(null, 2) gives "ab", and a length
            // past the end stops at the last node.
            var current = start == null ? head : start;
            while (current != null && length-- > 0)
            {
                sb.Append(current.letter);
                current = current.nextNode;
            }

            return sb.ToString();
        }
    }
}
