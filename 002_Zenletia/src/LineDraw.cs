/*
 * Draws a two-layer textured line through the given points between two blocks, shows it briefly,
 * then removes it and reports the block pair. Initialize stores the blocks and callback and starts
 * the DrawLines coroutine. When that coroutine ends, it calls the callback once and removes this
 * component. With fewer than two points nothing is drawn, but the callback still runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
public class LineDraw : MonoBehaviour {
    private IBlock b1;
    private IBlock b2;
    private System.Action<IBlock, IBlock> onCompleteDrawLine;

    public void Initialize(IBlock b1, IBlock b2, Texture2D texture1, Texture2D texture2, List<Vector2> foldingPoints, System.Action<IBlock, IBlock> onCompleteDrawLine)
    {
        this.b1 = b1;
        this.b2 = b2;
        this.onCompleteDrawLine = onCompleteDrawLine;
        StartCoroutine(DrawLines(texture1, texture2, foldingPoints));
    }

    IEnumerator DrawLines(Texture2D texture1, Texture2D texture2, List<Vector2> foldingPoints)
    {
        // Line width follows screen width: a 1080-pixel-wide screen gives about 18.4.
        var lineWidth = Screen.width * 0.017f;
        if (foldingPoints != null && foldingPoints.Count > 1) {
            VectorLine[] lines = new VectorLine[2];
            // 블록끼리 연결해주는 라인
            lines[0] = new VectorLine("BlockLine", foldingPoints, texture1, lineWidth, LineType.Continuous, Joins.Weld);
            lines[0].continuousTexture = true;
            lines[0].drawDepth = 10;
            lines[0].textureScale = 40;

            // 블럭끼리 연결해주는 라인의 흐름
            lines[1] = new VectorLine("BlockLineWhiteDot", foldingPoints, texture2, lineWidth, LineType.Continuous, Joins.None);
            lines[1].drawDepth = 20;
            lines[1].textureScale = 2;

            lines[0].drawStart = 0;
            lines[1].drawStart = 0;
            lines[0].drawEnd = foldingPoints.Count - 1;
            lines[1].drawEnd = foldingPoints.Count - 1;

            lines[0].Draw();
            lines[1].Draw();

            // WaitForSeconds counts scaled time, so multiplying by timeScale keeps the visible
            // wait near 0.1 real seconds; at timeScale 2 it waits 0.2 scaled seconds.
            yield return new WaitForSeconds(0.1f * Time.timeScale);

            VectorLine.Destroy(ref lines[1]);
            VectorLine.Destroy(ref lines[0]);
        }

        if (onCompleteDrawLine != null) {
            onCompleteDrawLine(b1, b2);
            // Clearing the callback stops it from running a second time.
            onCompleteDrawLine = null;
        }

        // Only this component is destroyed; its GameObject stays.
        Destroy(this);
    }
}
