/*
 * Tracks a path animation's progress: not started, started, or finished.
 */
namespace Telerik.Windows.Controls.UI.Carousel
{
    internal enum PathAnimationState
    {
        NotStarted,
        Started,
        Finished
    }
}
