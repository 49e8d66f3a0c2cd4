// Stand-in for Prime31's EtceteraAndroidManager (namespace Prime31): not the real library.
// Holds the plug-in's events. The entry points below are the manager's own methods that the native side
// calls when the player answers a dialog; here the host calls them (the start's `alert` and `review`
// commands, or a test). Each one answers only the dialog that is showing.
using System;

namespace Prime31
{
	public class EtceteraAndroidManager
	{
		public static event Action<string> alertButtonClickedEvent;
		public static event Action alertCancelledEvent;
		public static event Action<string> promptFinishedWithTextEvent;
		public static event Action promptCancelledEvent;
		public static event Action askForReviewDontAskAgainEvent;
		public static event Action askForReviewRemindMeLaterEvent;
		public static event Action askForReviewWillOpenMarketEvent;

		/// <summary>The buttons of the alert now showing, or null when no alert is showing.</summary>
		public static string[] CurrentAlertButtons { get; internal set; }

		internal static bool reviewPromptShowing;

		/// <summary>The player pressed a button of the alert: raises alertButtonClickedEvent(button) when the
		/// showing alert has that button. Returns false (and raises nothing) otherwise.</summary>
		public static bool alertButtonClicked(string button)
		{
			if (CurrentAlertButtons == null || Array.IndexOf(CurrentAlertButtons, button) < 0)
				return false;
			// The alert closes before the game hears of it, so a new alert shown by a handler stays showing.
			CurrentAlertButtons = null;
			if (alertButtonClickedEvent != null)
				alertButtonClickedEvent(button);
			return true;
		}

		/// <summary>The player dismissed the alert without pressing a button.</summary>
		public static bool alertCancelled()
		{
			if (CurrentAlertButtons == null)
				return false;
			CurrentAlertButtons = null;
			if (alertCancelledEvent != null)
				alertCancelledEvent();
			return true;
		}

		/// <summary>The player chose "don't ask again" in the review prompt.</summary>
		public static bool askForReviewDontAskAgain()
		{
			if (!closeReviewPrompt())
				return false;
			if (askForReviewDontAskAgainEvent != null)
				askForReviewDontAskAgainEvent();
			return true;
		}

		/// <summary>The player chose "remind me later" in the review prompt.</summary>
		public static bool askForReviewRemindMeLater()
		{
			if (!closeReviewPrompt())
				return false;
			if (askForReviewRemindMeLaterEvent != null)
				askForReviewRemindMeLaterEvent();
			return true;
		}

		/// <summary>The player chose to rate: the plug-in would open the store page.</summary>
		public static bool askForReviewWillOpenMarket()
		{
			if (!closeReviewPrompt())
				return false;
			if (askForReviewWillOpenMarketEvent != null)
				askForReviewWillOpenMarketEvent();
			return true;
		}

		private static bool closeReviewPrompt()
		{
			if (!reviewPromptShowing)
				return false;
			reviewPromptShowing = false;
			return true;
		}
	}
}
