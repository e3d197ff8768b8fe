/*
 * Names a field to sort by and its direction, which defaults to ascending. SortDirection starts at
 * 1 (Desc is 2), so the enum's default zero value matches neither member.
 */
namespace Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting
{
    public enum SortDirection
    {
        Asc = 1,
        Desc
    }

    public class SortingField
    {
        public SortingField(string name, SortDirection direction = SortDirection.Asc)
        {
            Name = name;
            Direction = direction;
        }

        public string Name { get; }

        public SortDirection Direction { get; }
    }
}
