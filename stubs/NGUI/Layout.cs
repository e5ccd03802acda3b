// Stand-in for NGUI's layout components (UITable, UIScrollView, UICenterOnClick; the NGUI plug-in is not available here): our own code, written from the game's calls; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

// Reposition lays the children out in rows, left to right and downwards, each cell as big as the child's widget plus padding.
public class UITable : MonoBehaviour {
	public int columns;                 // 0: all children in one row
	public Vector2 padding;
	public bool hideInactive = true;

	public void Reposition() {
		var cells = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf)
				cells.Add(t);
		int cols = columns > 0 ? columns : Mathf.Max(1, cells.Count);
		var colWidth = new float[cols];
		var rowHeight = new float[(cells.Count + cols - 1) / cols];
		for (int i = 0; i < cells.Count; i++) {
			UIWidget w = cells[i].GetComponent<UIWidget>();
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], (w != null ? w.width : 0) + 2f * padding.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], (w != null ? w.height : 0) + 2f * padding.y);
		}
		float x = 0f, y = 0f;
		for (int i = 0; i < cells.Count; i++) {
			if (i > 0 && i % cols == 0) {
				x = 0f;
				y -= rowHeight[i / cols - 1];
			}
			cells[i].localPosition = new Vector3(x + padding.x, y - padding.y, cells[i].localPosition.z);
			x += colWidth[i % cols];
		}
	}
}

// The view's place at rest is where its content starts; scrolling moves the view's transform.
public class UIScrollView : MonoBehaviour {
	bool hasRest;
	Vector3 rest;

	void Awake() {
		Remember();
	}

	void Remember() {
		if (!hasRest) {
			rest = transform.localPosition;
			hasRest = true;
		}
	}

	public void ResetPosition() {
		Remember();
		transform.localPosition = rest;
	}

	// Scrolls so that the target stands where the view's origin stands at rest.
	public void CenterOn(Transform target) {
		Remember();
		Transform p = transform.parent;
		Vector3 restWorld = p == null ? rest : p.TransformPoint(rest);
		transform.position += restWorld - target.position;
	}
}

// Centres the scroll view above it on this item when clicked, or when the game calls Focus.
public class UICenterOnClick : MonoBehaviour {
	public void Focus() {
		UIScrollView view = transform.parent != null ? transform.parent.GetComponentInParent<UIScrollView>() : null;
		if (view != null)
			view.CenterOn(transform);
	}

	void OnClick() {
		Focus();
	}
}
