/*
 * Turns a comma-separated list of x,z pairs into points that follow the ground and draws them in
 * the scene view as spheres joined by lines. The parsed points are cached in _pos_arr on the first
 * gizmo draw. OnValidate clears that cache, so an inspector edit is reparsed on the next draw.
 */
using UnityEngine;

internal class DrawPath : MonoBehaviour
{
	public string pos_arr;

	private Vector3[] _pos_arr;

	public Color color = Color.red;

	private static int LAYER_MASK = 3072;

	[Range(0f, 1f)]
	public float radius = 0.5f;

	private void OnDrawGizmos()
	{
		if (!string.IsNullOrEmpty(pos_arr))
		{
			if (_pos_arr == null)
			{
				_pos_arr = BuildPosArr(pos_arr);
				if (_pos_arr == null)
				{
					// No points until the next inspector edit, so a bad input is not reparsed and
					// relogged on every gizmo draw.
					_pos_arr = new Vector3[0];
				}
			}
			if (_pos_arr != null)
			{
				DrawPosArr(_pos_arr, color, radius);
			}
		}
	}

	private void OnValidate()
	{
		// Clearing the cache makes OnDrawGizmos rebuild the points from the edited string on its
		// next call.
		_pos_arr = null;
	}

	private static void DrawPosArr(Vector3[] arr, Color color, float radius)
	{
		if (arr != null && arr.Length != 0)
		{
			int num = arr.Length;
			Vector3 vector = arr[0];
			Gizmos.color = color;
			Gizmos.DrawSphere(vector, radius);
			// Each step draws the segment from the previous point before that point's sphere, so n
			// points give n spheres and n-1 lines.
			for (int i = 1; i < num; i++)
			{
				Vector3 vector2 = arr[i];
				Gizmos.DrawLine(vector, vector2);
				Gizmos.DrawSphere(vector2, radius);
				vector = vector2;
			}
		}
	}

	private static Vector3[] BuildPosArr(string pos_arr)
	{
		try
		{
			string[] array = pos_arr.Split(',');
			// An odd trailing value is dropped: "1,2,3" gives one point at x=1, z=2.
			int num = array.Length / 2;
			Vector3[] array2 = new Vector3[num];
			int i = 0;
			int num2 = 0;
			for (; i < num; i++)
			{
				float x = float.Parse(array[num2]);
				float z = float.Parse(array[num2 + 1]);
				float height = GetHeight(x, z);
				// Points sit 0.5 above the ground hit, or at -49.5 when the ray hits nothing.
				array2[i] = new Vector3(x, height + 0.5f, z);
				num2 += 2;
			}
			return array2;
		}
		catch (System.Exception ex)
		{
			Debug.LogError(ex);
			return null;
		}
	}

	private static float GetHeight(float x, float z)
	{
		RaycastHit hitInfo;
		// The ray starts at y=500 and runs 1000 units down, so only ground between y=500 and
		// y=-500 on layers in LAYER_MASK is found.
		Ray ray = new Ray(new Vector3(x, 500f, z), Vector3.down);

        if (Physics.Raycast(ray, out hitInfo, 1000f, LAYER_MASK))
		{
			return hitInfo.point.y;
		}
		return -50f;
	}
}
