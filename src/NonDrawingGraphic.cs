/*
 * A UI graphic that draws nothing: dirty marks are ignored and its mesh is emptied.
 */
using UnityEngine;
using UnityEngine.UI;

public class NonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty() { }
    public override void SetVerticesDirty() { }


    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
