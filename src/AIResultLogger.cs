/*
 * Keeps result strings in the order added, with resultCount counting AddResult calls since the
 * last Clear and lastResult holding the newest one for the Auto view.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIResultLogger {
	public int resultCount = 0;
	public List<string> logQueue = new List<string>();
	public string lastResult = string.Empty;

	public void AddResult(string msg)
	{
		logQueue.Add (msg);
		lastResult = msg;
		resultCount++;
	}
	public string GetResult(int idx)
	{
		return logQueue [idx];
	}
	public string GetLastResult()
	{
		return lastResult;
	}
	public void Clear()
	{
		logQueue.Clear ();
		lastResult = string.Empty;
		resultCount = 0;
	}
}
