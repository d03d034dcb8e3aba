/*
 * On each left mouse press, casts a ray from Camera through the cursor and sends Character to the
 * first physics hit; a miss leaves it where it is.
 */
using NavmeshTest;
using UnityEngine;

namespace NavmeshTest
{
	public class MouseController : MonoBehaviourExt
	{
		public Character Character;
		public Camera Camera;

		public void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				ProccessingMouse(Input.mousePosition);
			}
		}

		public void ProccessingMouse(Vector3 mousePosition)
		{
			var ray = Camera.ScreenPointToRay(mousePosition);

			RaycastHit hit;

			if (!Physics.Raycast(ray, out hit))
			{
				return;
			}

			Character.MoveTo(hit.point);
		}

	}
}
