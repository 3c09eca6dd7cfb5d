using Assets.Services;

namespace Assets.Helpers
{
    /// <summary>
    /// When to ask the player to rate the game: every third time it is asked, until the player rates or says never.
    /// </summary>
    public static class FeedbackReminderHelper
    {
        private const int ReminderInterval = 3;

        public static bool Notify()
        {
            if (Settings.Load("FeedbackReminderDisabled", false))
            {
                return false;
            }

            var count = Settings.Load("FeedbackReminderCount", 0) + 1;
            Settings.Save("FeedbackReminderCount", count);
            return count % ReminderInterval == 0;
        }

        public static void Disable()
        {
            Settings.Save("FeedbackReminderDisabled", true);
        }
    }
}
