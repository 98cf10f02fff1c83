/*
 * Stores a trigger_id string on a scene object, with no behavior.
 */
using UnityEngine;
public class CutSceneScenarioConfig : MonoBehaviour
{
	public string trigger_id;
}
