// Stand-in for Unity's UnityEngine (Transform), written for this project.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPositionRaw = Vector3.zero;
		internal Quaternion localRotationRaw = Quaternion.identity;
		internal Vector3 localScaleRaw = new Vector3(1, 1, 1);
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return localPositionRaw; } set { localPositionRaw = value; } }
		public Quaternion localRotation { get { return localRotationRaw; } set { localRotationRaw = value; } }
		public Vector3 localScale { get { return localScaleRaw; } set { localScaleRaw = value; } }
		public int childCount { get { return children.Count; } }

		public Vector3 position
		{
			get { return parentRaw == null ? localPositionRaw : parentRaw.TransformPoint(localPositionRaw); }
			set { localPositionRaw = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentRaw == null ? localRotationRaw : parentRaw.rotation * localRotationRaw; }
			set { localRotationRaw = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotationRaw.eulerAngles; } set { localRotationRaw = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			// This multiplies the scales axis by axis whatever the rotations are. Unity's
			// lossyScale comes from the world matrix, so the two differ under a rotated parent
			// with non-uniform scale.
			get { return parentRaw == null ? localScaleRaw : Vector3.Scale(parentRaw.lossyScale, localScaleRaw); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localRotationRaw * Vector3.Scale(p, localScaleRaw) + localPositionRaw;
			return parentRaw == null ? v : parentRaw.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = parentRaw == null ? p : parentRaw.InverseTransformPoint(p);
			v = Quaternion.Inverse(localRotationRaw) * (v - localPositionRaw);
			return new Vector3(Div(v.x, localScaleRaw.x), Div(v.y, localScaleRaw.y), Div(v.z, localScaleRaw.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(Vector3 translation) { position = position + rotation * translation; }

		public Transform parent
		{
			get { return parentRaw; }
			set { SetParent(value); }
		}

		void SetParent(Transform value)
		{
			if ((object)value != null && value.destroyed) value = null;
			if (ReferenceEquals(value, parentRaw)) return;
			for (var t = value; t != null; t = t.parentRaw)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant"); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			Engine.ChangeActivation(gameObject_, () =>
			{
				if (parentRaw != null) parentRaw.children.Remove(this);
				else Engine.RemoveRoot(gameObject_);
				parentRaw = value;
				if (value != null) value.children.Add(this);
				else Engine.AddRoot(gameObject_);
			});
			position = wp;
			rotation = wr;
			var ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
			localScaleRaw = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
		}

		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t.children) if (!c.destroyed && c.gameObject_.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>
		/// This iterates a snapshot of the children taken at the call. Unity's enumerator reads the
		/// live child list by index, so detaching children inside a foreach behaves differently.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
