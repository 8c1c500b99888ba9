/*
 * Stores directories as a tree of named segment nodes, keyed by Guid, so each folder is kept once
 * however many files share it. AddPath walks or extends the tree from the roots and returns the
 * Guid of the deepest node. RetrievePath and NormalizedParentDirs walk back up through parent
 * Guids. Save writes the nodes as lines ending in a terminator line, and Load rebuilds the maps in
 * two passes because a child can come before its parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Analysis;

namespace DupeTrooper
{
    public sealed class PathContainer
    {
        const String PathStop = "PATHSTOP";

        sealed class PathNode
        {
            internal System.String Name;
            internal System.Guid ParentId;
            /// <summary>
            /// Created only on first access, so leaf nodes never allocate a map.
            /// </summary>
            private Dictionary<System.String, System.Guid> children;
            private String lowerName;
            /// <summary>
            /// A new Guid is made for each node; Load overwrites it with the saved one.
            /// </summary>
            internal System.Guid Id = System.Guid.NewGuid();

            internal PathNode(System.String name, PathNode parent)
            {
                Name = name;
                // Root nodes keep ParentId as Guid.Empty, which marks a root throughout the class.
                if (parent != null)
                {
                    ParentId = parent.Id;
                }
            }

            internal Dictionary<String, System.Guid> Children
            {
                get
                {
                    if (children == null)
                    {
                        children = new Dictionary<System.String, System.Guid>();
                    }
                    return children;
                }
            }

            internal String LowerName
            {
				get
				{
					// Holds only this node's own segment in lower case, not the whole path, and is
					// computed once under a lock.
					lock (this)
					{
                        if (lowerName == null)
                        {
                            lowerName = Name.ToLowerInvariant();
                        }
						return lowerName;
					}
				}
            }
        }

        /// <summary>
        /// Maps top-level segment names to node Guids. Keys are case-sensitive, so "C:" and "c:"
        /// make separate roots.
        /// </summary>
        private Dictionary<System.String, System.Guid> roots = new Dictionary<System.String, System.Guid>();
        private Dictionary<System.Guid, PathNode> nodes = new Dictionary<System.Guid, PathNode>();

        /// <summary>
        /// Filled only by RegisterEntry. Load does not clear it.
        /// </summary>
        internal MultiValueDictionary<System.Guid, MediaFileEntry> EntriesByPathId = new MultiValueDictionary<System.Guid, MediaFileEntry>();

        public PathContainer()
        {
        }

        internal void Save(StreamWriter writer)
        {
            // Lines are written in dictionary order, so a child may come before its parent.
            foreach (PathNode node in nodes.Values)
            {
                System.String line = node.Id.ToString() + '|' + node.Name + '|' + node.ParentId.ToString();
                writer.WriteLine(line);
            }
            writer.WriteLine(EmbeddedStringTable.ReadString(1120));
        }

        internal void Load(StreamReader reader)
        {
            // Only the tree maps are replaced; existing Guids held by entries stay valid only if
            // they appear in the loaded data.
            roots = new Dictionary<System.String, System.Guid>();
            nodes = new Dictionary<System.Guid, PathNode>();

            System.String line;
            while ((line = reader.ReadLine()) != EmbeddedStringTable.ReadString(1120))
            {
                String[] parts = line.Split('|');
                PathNode node = new PathNode("", null);
                node.Id = new System.Guid(parts[0]);
                node.Name = parts[1];
                node.ParentId = new System.Guid(parts[2]);
                if (node.ParentId == System.Guid.Empty)
                {
                    roots.Add(node.Name, node.Id);
                }
                // This pass only stores the nodes; parent links are resolved after every node
                // exists.
                nodes.Add(node.Id, node);
            }

            foreach (PathNode node in nodes.Values)
            {
                if (node.ParentId != System.Guid.Empty)
                {
                    // Throws if a parent Guid is missing, or if two children of one parent share a
                    // name.
                    nodes[node.ParentId].Children.Add(node.Name, node.Id);
                }
            }
        }

        internal System.Guid RegisterEntry(System.String path, MediaFileEntry entry)
        {
            System.Guid pathId = AddPath(path);
            EntriesByPathId.Add(pathId, entry);
            return pathId;
        }

        /// <summary>
        /// Add the specified path to the path database and returns the path GUID
        /// </summary>
        /// <param name="path">The path to add</param>
        /// <returns>The path's GUID</returns>
        public System.Guid AddPath(System.String path)
        {
            // For example, "C:\Music\Rock" splits into "C:", "Music" and "Rock". A trailing
            // separator adds a final segment named "".
            String[] segments = path.Split(Path.DirectorySeparatorChar);
            PathNode current = null;

            Dictionary<System.String, System.Guid> level = roots;
            foreach (String segment in segments)
            {
                PathNode parent = current;
                // An existing child is reused, so adding "C:\Music\Pop" afterwards creates only a
                // "Pop" node under "Music".
                if (level.ContainsKey(segment))
                {
                    current = nodes[level[segment]];
                }
                else
                {
                    current = new PathNode(segment, parent);
                    nodes.Add(current.Id, current);
                    level.Add(segment, current.Id);
                }
                level = current.Children;
            }
            // The path passed in always yields at least one segment, so current is never null
            // here.
            return current.Id;
        }

        /// <summary>
        /// Resolves the specified path GUID back into it's normalized form
        /// </summary>
        /// <param name="pathId">The path GUID to resolve</param>
        /// <returns>The requested path</returns>
        public System.String RetrievePath(System.Guid pathId)
        {
            // An unknown Guid makes the dictionary indexer throw KeyNotFoundException.
            return retrievePath("", nodes[pathId]);
        }

        private System.String retrievePath(System.String path, PathNode node)
        {
            if (node != null)
            {
                // Each step puts the node's name and a separator before the path built so far,
                // then moves to the parent. For Rock under Music under "C:", this gives "C:",
                // separator, "Music", separator, "Rock", separator, in original case.
                path = retrievePath(node.Name + EmbeddedStringTable.ReadString(1137) + path, node.ParentId == System.Guid.Empty ? null : nodes[node.ParentId]);
            }
            return path;
        }
        
        public List<System.String> NormalizedParentDirs(Int32 count, System.Guid pathId)
        {
            List<String> dirs = new List<String>();
            PathNode current = nodes[pathId];

            // Collects up to count lower-case segment names, starting from the node itself and
            // moving up. For Rock with count 2, the result is ["rock", "music"]; a count of 0
            // returns an empty list.
            while (count-- > 0 && current != null)
            {
                dirs.Add(current.LowerName);
                current = (current.ParentId == System.Guid.Empty) ? null : nodes[current.ParentId];
            }
            return dirs;
        }
    }
}
