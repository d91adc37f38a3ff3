/*
 * Contract for objects that can work out their start and end grid points against a given grid.
 */
namespace BrireVel
{
    /// <summary>
    /// Interface IRange must be implemented by classes
    /// that contain the start and end points representing a range.  
    /// GetRange calculates the start and end GridPoints for this range.
    /// </summary>
    public interface IRange
    {
        GridRange GetRange(GridAbstract p_grid);
    }
}
