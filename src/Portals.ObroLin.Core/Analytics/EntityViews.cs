/*
 * Defines the shared tally row that the per-entity view classes extend with only a foreign key and
 * a navigation.
 */
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System;

namespace Portals.ObroLin.Core.Analytics
{
    public enum EntityOperationType
    {
        View = 1,
        Download,
    }
    public class EntityViews : JoinWithId, IAggregateRoot
    {
        public int Count { get; set; }
        /// <summary>
        /// Starts as View (1), so a new row counts views unless it is set to Download (2).
        /// </summary>
        public EntityOperationType OperationType { get; set; } = EntityOperationType.View;
        public DateTime Date { get; set; }
    }
}
