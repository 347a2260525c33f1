/*
 * Base for every tree node. It holds an integer id and an ordered child list, and declares Negate,
 * which each node type defines for itself.
 */
namespace LogicParser.Models
{
    public abstract class LogicNodeBase 
    {
        public int Id { get; protected set; }   
        public List<LogicNodeBase> Children { get; }

        public abstract LogicNodeBase Negate();


        public LogicNodeBase(int id)
        {
            Id = id;
            Children = new List<LogicNodeBase>();
        }

        public virtual void AddChild(LogicNodeBase child)
        {
            Children.Add(child);
        }
    }
}
