using System;
using System.Collections.Generic;

namespace AsyncOperationLoader
{
    /// <summary>
    /// A step of a load that ends when Complete is called. Start starts the children first; the
    /// step's own action runs once every child has completed, or at once when it has none. A
    /// completed child reports to the step it was added to.
    /// </summary>
    public class SynchronizingObject
    {
        private readonly Action<SynchronizingObject> action;
        private readonly List<SynchronizingObject> children = new List<SynchronizingObject>();
        private SynchronizingObject parent;
        private bool started;
        private int pending;

        public bool IsCompleted { get; private set; }

        public SynchronizingObject(Action<SynchronizingObject> action)
        {
            this.action = action;
        }

        public void Add(SynchronizingObject child)
        {
            child.parent = this;
            children.Add(child);
        }

        public void Start()
        {
            if (started)
            {
                return;
            }
            started = true;

            if (children.Count == 0)
            {
                Run();
                return;
            }

            pending = children.Count;
            foreach (var child in children.ToArray())
            {
                if (child.IsCompleted)
                {
                    ChildCompleted();
                }
                else
                {
                    child.Start();
                }
            }
        }

        public void Complete()
        {
            if (IsCompleted)
            {
                return;
            }
            IsCompleted = true;
            parent?.ChildCompleted();
        }

        private void ChildCompleted()
        {
            if (--pending == 0)
            {
                Run();
            }
        }

        private void Run()
        {
            if (action != null)
            {
                action(this);
            }
            else
            {
                Complete();
            }
        }
    }
}
