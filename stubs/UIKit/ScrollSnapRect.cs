// Stand-in for the bought UI kit's ScrollSnapRect: a paged scroll list that keeps its page count and current page (pages counted from 0); nothing drags here, so dragStatus stays Idle.
using UnityEngine;

public class ScrollSnapRect : MonoBehaviour
{
	public static DraggableArea.DragType dragStatus;
	public int total, page;
	public void SetTotal(int total) { this.total = total; }
	public void setPage(int page) { this.page = page; }
}
