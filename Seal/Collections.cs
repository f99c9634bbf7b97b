using System;
using System.Collections;
using System.Collections.Generic;

namespace Seal.Collections
{
    /// <summary>
    /// The ordered children of an STreeElement; BottomItem is the first added.
    /// </summary>
    public class STreeElementCollection : IEnumerable<STreeElement>
    {
        private readonly List<STreeElement> Items = new List<STreeElement>();

        public STreeElement this[int index] => Items[index];
        public int Count => Items.Count;
        public STreeElement BottomItem => Items.Count > 0 ? Items[0] : null;

        internal void Add(STreeElement element) { Items.Add(element); }

        public IEnumerator<STreeElement> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>
    /// A named tree node with a payload and ordered children.
    /// </summary>
    public class STreeElement : ICloneable
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public STreeElement Parent { get; private set; }
        public STreeElement NextSibling { get; private set; }
        public STreeElementCollection ChildElements { get; } = new STreeElementCollection();

        public bool HasChild => ChildElements.Count > 0;
        public STreeElement FirstChild => ChildElements.BottomItem;

        public STreeElement(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Appends the child as the last child of this node.
        /// </summary>
        public void Add(STreeElement child)
        {
            if (HasChild)
            {
                ChildElements[ChildElements.Count - 1].NextSibling = child;
            }
            child.Parent = this;
            child.NextSibling = null;
            ChildElements.Add(child);
        }

        /// <summary>
        /// Deep copy of this subtree; ICloneable values are cloned, others shared.
        /// </summary>
        public object Clone()
        {
            var copy = new STreeElement(Name) { Value = Value is ICloneable value ? value.Clone() : Value };
            foreach (var child in ChildElements)
            {
                copy.Add((STreeElement)child.Clone());
            }
            return copy;
        }
    }

    public class CloneableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
