// Stand-in for UnityEngine (not the engine): RectTransformUtility, screen points to rect-local points through the
// camera's plain projection (overlay canvases: world units are screen pixels, as in Unity).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null) return cam.ScreenPointToRay(screenPos);
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100), Vector3.forward);
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 n = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(ray.direction, n);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			// A negative distance (plane behind the ray's origin) still counts as a hit here,
			// whereas Unity's plane raycast fails and the method returns false.
			float d = Vector3.Dot(rect.position - ray.origin, n) / denom;
			worldPoint = ray.GetPoint(d);
			return true;
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
		{
			Vector2 p;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p) && rect.rect.Contains(p);
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint); }
	}
}
