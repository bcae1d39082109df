/*
 * Wraps an integer feedback array, which stays null until assigned.
 */
namespace RALVEVIK.Configuration
{
    internal struct PMFeedbackConfig
    {
        public int[] feedbackArray;
    }
}
