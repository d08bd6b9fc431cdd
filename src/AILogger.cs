/*
 * Keeps debug log text as a queue of StringBuilder entries behind a lazily created singleton,
 * dropping the oldest once more than maxLine are held. Every add sets a dirty flag. GetString()
 * rebuilds the whole text only when that flag is set. GetString(float) builds a window of up to
 * 100 entries at a scroll fraction. Both cache their text in lastString.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class AILogger {
	/// <summary>
	/// Counts queued entries: every enqueue made through AddLog or AddLogLine adds one and
	/// LimitSize subtracts one per dequeue, which is what lets LimitSize trim by it.
	/// </summary>
	public int lineCount = 0;
	public string lastString;
	public bool isNewMessage;
	public StringBuilder lastStringBuilder;
	public Queue<StringBuilder> logQueue = new Queue<StringBuilder>();

	private static AILogger instance = null;
	public static AILogger Instance {
		get
		{
			if(instance == null)
			{
				instance = new AILogger ();
				instance.lastString = string.Empty;
			}
			return instance; 
		}
	}

	public int maxLine = 10000;

	public void AddLogFormat(string format, params System.Object [] args)
	{
		string msg = string.Format(format, args);
		AddLog (msg);
	}

	public void AddLogLine(string msg)
	{
		isNewMessage = true;

		AddString (msg + "\n");
		lineCount++;

		LimitSize ();
	}

	public void AddLog(System.Object msg)
	{
		isNewMessage = true;

		string message = msg.ToString ();

		// A trailing newline starts a new entry; other text joins the newest entry, so the
		// tester's "1", "." and "Sucess" land on the previous entry and its closing "\n" becomes a
		// new one. Before any entry exists the null builder throws and the catch enqueues the text
		// instead.
		if (message[message.Length-1] == '\n') {
			AddString (message);
			lineCount++;
		}
		else
		{
			try{
				lastStringBuilder.Append(message);
			}
			catch {
				AddString (message);
				lineCount++;
			}
		}

		LimitSize ();
	}

	public void AddString(string msg){
		StringBuilder newOne = new StringBuilder (msg);
		logQueue.Enqueue (newOne);
		lastStringBuilder = newOne;
	}
	public string GetString(float scrollPos){
		// For 500 entries and scrollPos 0.5 the window covers entries 250 to 349; end is capped at
		// lineCount.
		int pointer = (int)(lineCount * scrollPos);
		int start = Mathf.Max (0, pointer);
		int end = Mathf.Min (pointer + 100, lineCount);

		var queueArray = logQueue.ToArray ();
		if (queueArray != null) {
			int queueLength = queueArray.Length;
			lastString = string.Empty;
			for (int i=start;i<end;i++) {
				lastString += queueArray[i];
			}
		}
		return lastString;
	}
	public string GetString() {
		if (isNewMessage) {
			isNewMessage = false;
			var queueArray = logQueue.ToArray ();
			if (queueArray != null) {
				lastString = string.Empty;
				foreach(StringBuilder s in queueArray)
					lastString += s.ToString ();
			}
		}

		return lastString;
	}

	void LimitSize()
	{
		if (lineCount > maxLine) {
			// For maxLine 10000 and lineCount 10003, the three oldest entries are dequeued.
			int removeLine = lineCount - maxLine;
			for (int i = 0; i < removeLine; ++i) {
				logQueue.Dequeue ();
				lineCount--;
			}
		}
	}

	public void Clear()
	{
		lastString = string.Empty;
		logQueue.Clear ();
		lineCount = 0;
		lastStringBuilder = new StringBuilder();
	}
	static int CountLines(string str) {
		if (str == null)
			return 0;
		if (str == string.Empty)
			return 0;
		int index = -1;
		int count = 0;
		while ((index = str.IndexOf ('\n', index + 1)) != -1)
			count++;
		
		return count + 1;
	}
}

public class TestResultData
{
	public int count = 0;
	public MapMissionType mission;
	public int limit_move = 0;
	public int a_move = 0;
	public int end_move = 0;
	public int a_score = 0;
	public int a_star = 0;
	public bool complete = false;
	public float time = 0;
	public int bestMerge;
	public int bestMergeCount = 0;
}

public class TestGenerateResult
{
	public int level = 0;
	public int count = 0;
	public MapMissionType mission;
	public int best = 0;
	public float a_best = 0f;
	public float a_move = 0f;
	public float a_score = 0f;
	public float complete;
}
