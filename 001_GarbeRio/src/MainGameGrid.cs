using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The board of the match screen: one IfNode for each node of the game's grid.
/// </summary>
public class MainGameGrid : MonoBehaviour {

	public List<IfNode> IfNodes = new List<IfNode>();
}
