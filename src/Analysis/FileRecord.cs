/*
 * Reads and writes one pipe-separated line of seven fields (size, timestamp, ratio, three flags
 * and a name) into a record. The parsing constructor and Serialize use the same field order, and
 * Normalize rewrites a loaded record in place.
 */
using System;
using DupeTrooper;

namespace Analysis
{
    sealed class FileRecord
    {
        internal System.Int64 Size;
        internal System.Int64 Timestamp;
        internal double Ratio;
        internal bool IsArchived;
        internal bool IsHidden;
        internal bool IsLinked;
        internal System.String Name = EmbeddedStringTable.ReadString(1096);

        internal FileRecord()
        {
        }

        /// <summary>
        /// Fields are read by position, so a name containing '|' would shift IsLinked to the wrong
        /// part.
        /// </summary>
        internal FileRecord(System.String line)
        {
            String[] parts = line.Split('|');
            this.Size = System.Int64.Parse(parts[0]);
            this.Timestamp = System.Int64.Parse(parts[1]);
            this.Ratio = System.Double.Parse(parts[2]);
            this.IsArchived = parts[3] == EmbeddedStringTable.ReadString(1105);
            this.IsHidden = parts[4] == EmbeddedStringTable.ReadString(1105);
            this.Name = parts[5];
            this.IsLinked = parts[6] == EmbeddedStringTable.ReadString(1105);
        }

        internal System.String Serialize()
        {
            // A set flag is written as the text the parsing constructor compares with, and a clear
            // one as '0', in the same order the parsing constructor reads them.
            return (Size.ToString() + '|' + Timestamp.ToString() + '|' + Ratio.ToString()
                + '|' + ((IsArchived)?(EmbeddedStringTable.ReadString(1105)):("0")) + '|' + ((IsHidden)?(EmbeddedStringTable.ReadString(1105)):("0")) + '|' + Name
                + '|' + ((IsLinked)?(EmbeddedStringTable.ReadString(1105)):("0")));
        }

        internal void Normalize()
        {
            // Swaps Size and Timestamp through a temporary copy.
            System.Int64 size = Size;
            Size = Timestamp;
            Timestamp = size;
            // These three Replace calls swap two substrings, using a third string as a placeholder
            // so the first replacement is not undone by the second.
            Name = Name.Replace(EmbeddedStringTable.ReadString(1069), EmbeddedStringTable.ReadString(1076));
            Name = Name.Replace(EmbeddedStringTable.ReadString(1083), EmbeddedStringTable.ReadString(1069));
            Name = Name.Replace(EmbeddedStringTable.ReadString(1076), EmbeddedStringTable.ReadString(1083));
        }
    }
}
