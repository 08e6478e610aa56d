// Stand-ins of the Android plug-in's dialog, popup, share intent and immersive mode (plug-in stand-ins; see README)
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidDialogResult { YES, NO }

// A dialog is printed and stays open until the host answers it.
public class AndroidDialog {
	static readonly List<AndroidDialog> open = new List<AndroidDialog>();

	static AndroidDialog() {
		Engine.ResetHook += () => open.Clear();
	}

	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidDialog Create(string title, string message, string yes, string no) {
		Engine.Log("[Dialog] " + title + ": " + OneLine(message) + " [" + yes + " / " + no + "]");
		AndroidDialog d = new AndroidDialog();
		open.Add(d);
		return d;
	}

	// Host: the player presses a button of the dialog opened last.
	public static void Answer(AndroidDialogResult result) {
		Engine.Log("[Dialog] answer " + result);
		if (open.Count == 0) {
			Engine.Log("[Dialog] no dialog is open");
			return;
		}
		AndroidDialog d = open[open.Count - 1];
		open.RemoveAt(open.Count - 1);
		d.ActionComplete?.Invoke(result);
	}

	internal static string OneLine(string s) {
		return (s ?? string.Empty).Trim().Replace("\r\n", " ").Replace('\n', ' ');
	}
}

public static class AN_PoupsProxy {
	public static void showMessage(string title, string message) {
		Engine.Log("[Popup] " + title + " " + AndroidDialog.OneLine(message));
	}
}

public static class AndroidSocialGate {
	public static void StartShareIntent(string caption, string message, string subject) {
		Engine.Log("[Share] " + caption + ": " + message);
	}
}

public class ImmersiveMode : MonoBehaviour {
	bool immersive;

	public void EnableImmersiveMode() {
		immersive = true;
		Engine.Log("[Immersive] EnableImmersiveMode");
	}
}
