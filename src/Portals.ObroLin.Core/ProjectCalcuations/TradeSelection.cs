/*
 * Defines the Section enum and a trade selection entity. The entity pairs a trade key that only
 * the class can set with a string selection wrapped in Property, and is built through
 * FromKeyAndValue.
 */
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public enum Section
    {
        /// <summary>
        /// GC is numbered 1, so the members that follow take 2 to 5 in order and no member has the
        /// default value 0.
        /// </summary>
        GC = 1,
        Owner,
        Factory,
        SiteAndSub,
        Other
    }

    public class TradeSelection : Entity
    {
        public string TradeKey { get; private set; }
        public virtual Property<string> Selection { get; set; }

        protected TradeSelection() { }

        public static TradeSelection FromKeyAndValue(string tradeKey, string selection)
        {
            return new TradeSelection { TradeKey = tradeKey, Selection = new Property<string>(selection, null) };
        }
    }
}
