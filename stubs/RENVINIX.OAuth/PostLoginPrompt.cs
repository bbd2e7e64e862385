// Stands in for the outside library RENVINIX.OAuth (PostLoginPrompt, PostLoginStatus): plain stand-in.
namespace RENVINIX.OAuth
{
    /// <summary>How a sign-in ended, as shown to the user after it.</summary>
    public enum PostLoginStatus
    {
        Success,
        FailureMarkup,
        FailureFixConnectionSettings,
    }

    /// <summary>The page shown to the user after signing in.</summary>
    public sealed class PostLoginPrompt
    {
        public PostLoginStatus Status { get; set; }

        public string Markup { get; set; }
    }
}
