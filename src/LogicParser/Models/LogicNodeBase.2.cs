/*
 * Base tree node holding an id and ordered children; subclasses may override AddChild and must
 * define Negate, which can return a different node.
 */
using System.Collections.Generic;

namespace LogicParser.Models
{
    public abstract class LogicNodeBase
    {
        public int Id { get; protected set; }

        public List<LogicNodeBase> Children { get; }

        public LogicNodeBase(int id)
        {
            Id = id;
            Children = new List<LogicNodeBase>();
        }

        public virtual void AddChild(LogicNodeBase child)
        {
            Children.Add(child);
        }

        public abstract LogicNodeBase Negate();
    }
}
