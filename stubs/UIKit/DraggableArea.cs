// Stand-in for the bought UI kit's DraggableArea: only its drag state enum is used.
using UnityEngine;

public class DraggableArea : MonoBehaviour
{
	public enum DragType { Idle = 0, Dragging }
}
