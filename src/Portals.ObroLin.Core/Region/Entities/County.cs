/*
 * A county region whose single name also serves as its code, tied to the state it lies in.
 */
namespace Portals.ObroLin.Core.Region.Entities
{
    public class County : Region
    {
        protected County() { }

        public County(string name, State state) : base(name, name)
        {
            State = state;
        }

        public virtual State State { get; set; }
    }
}
