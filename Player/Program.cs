// The start: plays the Unity player's part. Loads the Preloader scene, runs the frames in real time and takes typed
// commands: tap OBJECT METHOD [ARG] | show [OBJECT] | pause | resume | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		// Console.ReadLine blocks, so input is read on a background thread and handed to the frame
		// loop through this queue; when input ends, ReadLine gives null and a final "quit" is
		// queued so the loop still stops.
		ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		new Thread(() =>
		{
			string sLine;
			while ((sLine = Console.ReadLine()) != null)
			{
				commands.Enqueue(sLine);
			}
			commands.Enqueue("quit");
		}) { IsBackground = true }.Start();

		Engine.Boot();
		Stopwatch hClock = Stopwatch.StartNew();
		double fLast = 0.0;
		while (true)
		{
			string sCommand;
			while (commands.TryDequeue(out sCommand))
			{
				// Splitting into at most four words keeps the rest of the line as one argument:
				// "tap Panel OnSay hi there" gives tap, Panel, OnSay and "hi there"; an empty line
				// gives one empty word and falls to the help text.
				if (!Run(sCommand.Trim().Split(new[] { ' ' }, 4)))
				{
					// Preferences are written out before leaving, since quitting ends the loop at
					// once.
					PlayerPrefs.Save();
					return;
				}
			}
			int iFrameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
			// Sleeps until one frame time after the last frame: at 60 fps, 16.7 ms after it; when
			// a frame ran late, Math.Max makes it zero, and the delta passed on is the real
			// elapsed time.
			Thread.Sleep(Math.Max(0, (int)((fLast + 1.0 / iFrameRate - hClock.Elapsed.TotalSeconds) * 1000)));
			double fNow = hClock.Elapsed.TotalSeconds;
			Engine.Frame((float)(fNow - fLast));
			fLast = fNow;
		}
	}

	static bool Run(string[] sArgs)
	{
		switch (sArgs[0])
		{
			case "quit":
				return false;
			case "pause":
			case "resume":
				Engine.ApplicationPause(sArgs[0] == "pause");
				break;
			case "show":
				foreach (GameObject hRoot in Engine.Roots.ToArray())
				{
					// A bare "show" skips roots that Engine.IsKept marks and prints every text;
					// "show NAME" joins the remaining words into one name and prints only texts at
					// or under objects with that name, kept roots included.
					if (sArgs.Length == 1 && Engine.IsKept(hRoot))
					{
						continue;
					}
					Show(hRoot.transform, sArgs.Length > 1 ? string.Join(" ", sArgs, 1, sArgs.Length - 1) : null, sArgs.Length == 1);
				}
				break;
			case "tap":
				// With fewer than three words there is no method to send, so the command is
				// reported like an object that was not found; GameObject.Find also finds only
				// active objects.
				GameObject hTarget = sArgs.Length > 2 ? GameObject.Find(sArgs[1]) : null;
				if (hTarget == null)
				{
					Console.WriteLine("No active object " + (sArgs.Length > 1 ? sArgs[1] : "") + " (tap OBJECT METHOD [ARG])");
				}
				else if (sArgs.Length > 3)
				{
					hTarget.SendMessage(sArgs[2], sArgs[3]);
				}
				else
				{
					hTarget.SendMessage(sArgs[2]);
				}
				break;
			default:
				Console.WriteLine("Commands: tap OBJECT METHOD [ARG] | show [OBJECT] | pause | resume | quit");
				break;
		}
		return true;
	}

	/// <summary>
	/// An inactive object ends the walk for its whole subtree, and once bShown is true it stays
	/// true for every descendant.
	/// </summary>
	static void Show(Transform t, string sObject, bool bShown)
	{
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		bShown |= t.name == sObject;
		Text hText = t.GetComponent<Text>();
		if (bShown && hText != null && hText.enabled && hText.text.Length > 0)
		{
			Console.WriteLine("[" + t.name + "] " + hText.text);
		}
		for (int i = 0; i < t.childCount; i++)
		{
			Show(t.GetChild(i), sObject, bShown);
		}
	}
}
