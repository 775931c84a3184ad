/*
 * Sends text and AI moves to the Unity console log.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DebugSupport
{
	public static void Print(string s)
	{
		Debug.Log(s);
	}

	public static void TNE(string s)
	{
		Debug.Log(s);
	}

	/// <summary>
	/// One log entry per move, through the move's ToString.
	/// </summary>
	public static void PrintMoves(List<AIMove> moves)
	{
		foreach (AIMove move in moves)
		{
			Debug.Log(move);
		}
	}
}
