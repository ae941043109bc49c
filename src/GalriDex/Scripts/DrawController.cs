using UnityEngine;

// The last point painted: where on the canvas, whether it began a stroke, and with which colour (unit id).
public class PreviousDraw {
    public Vector2 pos;
    public bool newDraw;
    public int color;
}

// The paint canvas: each point the brush paints leaves a mark, tagged "CanvasEffect".
public class DrawController : MonoBehaviour {
    public GameObject paintMark;                // the mark left where the brush paints (a plain object when none)
    public int curColor;

    private PreviousDraw prevDraw = new PreviousDraw();
    private bool drawing;

    public void SetBrushColor(int color) {
        curColor = color;
    }

    public PreviousDraw GetPrevDraw() {
        return prevDraw;
    }

    public void StartDraw() {
        drawing = false;
        prevDraw.newDraw = true;
        prevDraw.color = curColor;
    }

    public void Draw(Vector3 point) {
        prevDraw.pos = new Vector2(point.x, point.z);
        prevDraw.newDraw = !drawing;
        prevDraw.color = curColor;
        drawing = true;

        GameObject mark = paintMark ? Instantiate(paintMark, point, Quaternion.identity) as GameObject : new GameObject("PaintMark");
        mark.transform.position = point;
        mark.tag = "CanvasEffect";
    }

    public void EndDraw() {
        drawing = false;
    }
}
