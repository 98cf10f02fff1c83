using UnityEngine;

/// <summary>
/// Abstracts drawing so that scene GUI code can draw through any implementation that supplies these
/// calls.
/// </summary>
public interface IHandles
{
	// set and get the color of the handle
	Color color { get; set; }
	
	void DrawLine(Vector3 p1, Vector3 p2);
	
	// draw a string inside scene
	void Label (Vector3 position, string text);
	// draw a string inside scene
	void Label (Vector3 position, string text, GUIStyle style);
}
