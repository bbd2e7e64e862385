/*
 * Chooses between committing and rolling back an update.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions;

public enum UpdateMode
{
    Commit,
    Rollback
}
