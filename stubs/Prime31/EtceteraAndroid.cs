// Stand-in for Prime31's Etcetera Android plug-in (namespace Prime31): not the real library.
// There is no device here: an alert or a review prompt is printed as one line, and the one showing is
// remembered until the player answers it through EtceteraAndroidManager's entry points.
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		public static void showAlert(string title, string message, string positiveButton)
		{
			show(title, message, new string[] { positiveButton });
		}

		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			show(title, message, new string[] { positiveButton, negativeButton });
		}

		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
		{
			EtceteraAndroidManager.reviewPromptShowing = true;
			Debug.Log("REVIEW: " + title + " | " + oneLine(message));
		}

		private static void show(string title, string message, string[] buttons)
		{
			EtceteraAndroidManager.CurrentAlertButtons = buttons;
			string line = "ALERT: " + title + " | " + oneLine(message) + " |";
			foreach (string button in buttons)
				line += " [" + button + "]";
			Debug.Log(line);
		}

		// Keeps a message on one output line.
		private static string oneLine(string text)
		{
			if (text == null)
				return "";
			return text.Replace("\r\n", " / ").Replace("\n", " / ").Replace("\r", " / ");
		}
	}
}
