using System;

namespace RENVINIX.Atlas.Platform
{
    public static class Guard
    {
	    /// <summary>
	    /// Asserts the specified value (or property) is greater than or equal to a threshold.
	    /// </summary>
	    /// <param name="value">
	    /// The value.
	    /// </param>
	    /// <param name="threshold">
	    /// The lowest value that is accepted.
	    /// </param>
	    /// <param name="paramName">
	    /// Name of the parameter, or property, being checked.
	    /// </param>
	    /// <param name="reason">
	    /// Optional text appended to the exception message.
	    /// </param>
	    public static void GreaterThanOrEqualTo( int value, int threshold, string paramName, string reason = null )
        {
            // Values equal to the threshold pass.
            if( value >= threshold )
            {
                return;
            }

            string msg = $"The value '{value}' must be greater than or equal to '{threshold}'.";

            if (reason != null)
            {
                // A space separates the standard message from the caller's reason; a null reason
                // adds nothing.
                msg = msg + " " + reason;
            }

            throw new ArgumentOutOfRangeException( paramName, msg ?? "" );
        }

    }
}
