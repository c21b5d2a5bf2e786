// Stand-in for Vectrosity: VectorLine, LineType, Joins (values kept, nothing drawn).
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous }

	public enum Joins { Weld, None }

	public class VectorLine {
		static Canvas lineCanvas;

		public string name;
		public List<Vector2> points2;
		public Texture texture;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public bool continuousTexture;
		public int drawDepth;
		public int drawStart;
		public int drawEnd;
		public float textureScale;

		public VectorLine (string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins) {
			this.name = name;
			points2 = points;
			this.texture = texture;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		/// <summary>The canvas lines are drawn on, made on first use.</summary>
		public static Canvas canvas {
			get {
				if (lineCanvas == null) {
					var go = new GameObject("VectorCanvas");
					Object.DontDestroyOnLoad(go);
					lineCanvas = go.AddComponent<Canvas>();
				}
				return lineCanvas;
			}
		}

		/// <summary>
		/// Draws nothing in this stub, unlike Vectrosity, which renders the line on its canvas.
		/// </summary>
		public void Draw () { }

		public static void Destroy (ref VectorLine line) { line = null; }
	}
}
