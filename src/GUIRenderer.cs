/*
 * Draws a world's 2D sprites, text and rectangles as textured, coloured quads through Unity's
 * immediate-mode GL API. Render walks the world's renderable 2D entities. Each time the native
 * texture ID changes, it flushes the pending batch and picks a material for the new texture. Each
 * entity fills pooled Quad objects taken from GetNextQuadForSetup, and AddQuad maps their UVs into
 * atlas space and commits them. RenderAllBatchedQuads emits the committed quads in pixel space and
 * empties the batch. Start must run before Render, because it fills the pool and creates the white
 * texture and both materials.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIRenderer
{
	/// <summary>
	/// Pooled record holding four view-space corners, UV bounds and a colour. Instances are reused
	/// across batches and frames, so every field is written again before each commit.
	/// </summary>
	protected class Quad
	{
		public Vector3 m_vertex1;
		public Vector3 m_vertex2;
		public Vector3 m_vertex3;
		public Vector3 m_vertex4;
		public FixedPoint m_uMin;
		public FixedPoint m_uMax;
		public FixedPoint m_vMin;
		public FixedPoint m_vMax;
		public Color m_colour;
	}
	
	protected int m_nNextMesh;
	protected List<Mesh> m_allMeshes = new List<Mesh>();
	/// <summary>
	/// The pool starts at 100 slots, which Start fills, and GetNextQuadForSetup grows it in steps
	/// of 20.
	/// </summary>
	protected Quad[] m_allBatchedQuads = new Quad[100];
	
	protected Material m_simpleBlendMaterial;
	protected Material m_alphaShiftMaterial;
	protected Material m_renderMaterial;
	/// <summary>
	/// Number of committed quads in the current batch, which is also the index of the next slot to
	/// fill.
	/// </summary>
	protected int m_nQuadsToRender;
	protected FixedPoint m_fScreenWidth;
	protected FixedPoint m_fScreenHeight;
	
	protected FastTexture m_texWhite;
	
	protected static bool ms_bPrintInfo = true;
		
	/// <summary>
	/// Returns the slot at m_nQuadsToRender without committing it, because only AddQuad advances
	/// the count. For example, with 100 of 100 slots used, the pool is copied into a 120-slot array
	/// and the 20 new slots get fresh Quads.
	/// </summary>
	protected Quad GetNextQuadForSetup()
	{
		if (m_allBatchedQuads.Length == m_nQuadsToRender)
		{
			Quad[] newAll = new Quad[m_allBatchedQuads.Length + 20];
			for (int i = 0; i < m_allBatchedQuads.Length; i++)
			{
				newAll[i] = m_allBatchedQuads[i];
			}
			
			for (int i = m_allBatchedQuads.Length; i < newAll.Length; i++)
			{
				newAll[i] = new Quad();
			}

			m_allBatchedQuads = newAll;
		}
		
		return m_allBatchedQuads[m_nQuadsToRender];
	}
	
	public void Start()
	{
		m_fScreenWidth = (FixedPoint)Stage.ScreenWidth;
		m_fScreenHeight = (FixedPoint)Stage.ScreenHeight;
		
		for (int i = 0; i < m_allBatchedQuads.Length; i++)
		{
			m_allBatchedQuads[i] = new Quad();
		}
		
		// A 4x4 all-white texture lets rectangles use the same textured material path, with their
		// colour coming only from the vertex colour.
		Texture2D whiteTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
		for (int y = 0; y < 4; y++)
		{
			for (int x = 0; x < 4; x++)
			{
				whiteTexture.SetPixel(x, y, Color.white);
			}
		}
		whiteTexture.Apply(false);

		m_texWhite = new FastTexture(whiteTexture, 1f);
		m_simpleBlendMaterial = new Material(Shader.Find("Custom/SimpleBlend"));
		m_alphaShiftMaterial = new Material(Shader.Find("Custom/AlphaShift"));
	}
	
	protected void RenderAllBatchedQuads()
	{
		// An empty batch returns before SetPass. This also covers the first entity, which flushes
		// before any material has been chosen.
		if (m_nQuadsToRender == 0)
		{
			return;
		}
		
		GL.PushMatrix();
		
		m_renderMaterial.SetPass(0);
		
		// Vertex coordinates are treated as screen pixels, with the origin at the bottom-left.
		GL.LoadPixelMatrix(0, Stage.ScreenWidth - 1, 0, Stage.ScreenHeight - 1);
		GL.Begin(GL.QUADS);
		
		// Corners are emitted in the order 3, 4, 2, 1, which is top-left, top-right, bottom-right,
		// bottom-left in object space. This walks the quad's perimeter as GL.QUADS requires, and
		// pairs vertex3 with (uMin, vMax) and vertex1 with (uMin, vMin).
		for (int i = 0; i < m_nQuadsToRender; i++)
		{
			Quad q = m_allBatchedQuads[i];
			GL.Color(q.m_colour);
			GL.TexCoord2(q.m_uMin.ToFloat(), q.m_vMax.ToFloat());
			
			GL.Vertex(q.m_vertex3);
			
			GL.Color(q.m_colour);
			GL.TexCoord2(q.m_uMax.ToFloat(), q.m_vMax.ToFloat());
			
			GL.Vertex(q.m_vertex4);
			
			GL.Color(q.m_colour);
			GL.TexCoord2(q.m_uMax.ToFloat(), q.m_vMin.ToFloat());
			
			GL.Vertex(q.m_vertex2);
			
			GL.Color(q.m_colour);
			GL.TexCoord2(q.m_uMin.ToFloat(), q.m_vMin.ToFloat());

			GL.Vertex(q.m_vertex1);
		}
		
		GL.End();
		
		GL.PopMatrix();
		
		// Resetting the count ends the batch, and the Quad objects stay in the pool for reuse.
		m_nQuadsToRender = 0;
	}

	protected void AddQuad(FastTexture texture, Quad quad)
	{
		// Callers give UVs in the 0..1 range of the entity's own image, and atlas textures rescale
		// them into UVRect. For example, with xMin 0.5 and width 0.25, uMin 0 becomes 0.5 and uMax
		// 1 becomes 0.75.
		if (texture.InAtlas)
		{
			Rect uvRect = texture.UVRect;
			quad.m_uMin = (FixedPoint)uvRect.xMin + quad.m_uMin * (FixedPoint)uvRect.width;
			quad.m_vMin = (FixedPoint)uvRect.yMin + quad.m_vMin * (FixedPoint)uvRect.height;
			
			quad.m_uMax = (FixedPoint)uvRect.xMin + quad.m_uMax * (FixedPoint)uvRect.width;
			quad.m_vMax = (FixedPoint)uvRect.yMin + quad.m_vMax * (FixedPoint)uvRect.height;
		}
		m_nQuadsToRender++;
	}
	
	/// <summary>
	/// The texture defaults to white, a sprite uses its own texture and text uses its font's
	/// texture. The material is then chosen by the texture's shader, and any unlisted shader falls
	/// back to simple blend.
	/// </summary>
	protected void PrepareRenderMaterial(Entity2D entity)
	{
		FastTexture fastTexture = m_texWhite;
		
		Sprite2D sprite2D = entity as Sprite2D;
		if (sprite2D != null)
		{
			fastTexture = sprite2D.Texture;
		}
		
		Text text = entity as Text;
		if (text != null)
		{
			fastTexture = text.Font.Texture;
		}
		
		
		switch (fastTexture.Shader)
		{
		default:
		case EShader.Default:
			// The texture is set on a shared material, so this must follow the flush of the
			// previous batch, which is the order Render uses.
			m_simpleBlendMaterial.SetTexture("_MainTex", fastTexture.Texture);
			m_renderMaterial = m_simpleBlendMaterial;
			break;
		case EShader.AlphaShift:
			m_alphaShiftMaterial.SetTexture("_MainTex", fastTexture.Texture);
			m_renderMaterial = m_alphaShiftMaterial;
			break;
		}
	}
	
	public void Render(World world)
	{
		if (world.ActiveCamera != null && world.ActiveCamera.Soul != null)
		{
			if (world.ActiveCamera.Soul.CameraFPSMode)
			{
				return;
			}
		}
		
		m_nNextMesh = 0;
		
		int lastTextureID = -1;
		
		foreach(Entity2D entity in world.AllRenderableEntities2D())
		{
			// A change in native texture ID breaks the batch, so runs of entities with the same ID
			// are drawn together.
			if (lastTextureID != entity.NativeTextureID)
			{
				RenderAllBatchedQuads();
				PrepareRenderMaterial(entity);
				lastTextureID = entity.NativeTextureID;
			}
		
			Sprite2D sprite2D = entity as Sprite2D;
			if (sprite2D != null)
			{
				Quad q = GetNextQuadForSetup();
				
				Matrix4x4 entityMatrix = sprite2D.GetMatrixObjectToView();
					
				float halfWidth = sprite2D.Width.ToFloat() * 0.5f;
				float halfHeight = sprite2D.Height.ToFloat() * 0.5f;

				q.m_vertex1 = entityMatrix.MultiplyPoint(new Vector3(-halfWidth, -halfHeight, 0.0f));
				q.m_vertex2 = entityMatrix.MultiplyPoint(new Vector3(halfWidth, -halfHeight, 0.0f));
				q.m_vertex3 = entityMatrix.MultiplyPoint(new Vector3(-halfWidth, halfHeight, 0.0f));
				q.m_vertex4 = entityMatrix.MultiplyPoint(new Vector3(halfWidth, halfHeight, 0.0f));

				q.m_colour = sprite2D.Colour;
				q.m_uMin = (FixedPoint)0;
				q.m_vMin = (FixedPoint)0;
				q.m_uMax = (FixedPoint)1;
				q.m_vMax = (FixedPoint)1;
				
				AddQuad(sprite2D.Texture, q);
				
				continue;
			}
			
			Text text = entity as Text;
			if (text != null &&  text.Value.Length > 0)
			{
				AngelFont font = text.Font;
				
				FastTexture fontTexture = font.Texture;
				// These steps convert font texel coordinates into 0..1 UVs.
				float uvStep = 1.0f / fontTexture.RealWidth;
				float vvStep = 1.0f / fontTexture.RealHeight;
				
				string textValue = text.Value;
				float width = text.Width.ToFloat();
				float height = text.Height.ToFloat();

				float nextX = -width * 0.5f;
				float nextY = -height * 0.5f;

				AngelFont.LineInfo lineInfo = font.ProcessSingleLineInfo(textValue, 1.0f);
				
				// Glyph metrics are scaled so that a line measured at scale 1 fills the entity.
				// For example, with width 200 and lineWidth 100, scaleX is 2, so an xadvance of 10
				// moves 20 units.
				float scaleX = width / lineInfo.lineWidth;
				float scaleY = height / lineInfo.lineHeight;
				
				nextY = -height * 0.5f;
				
				Matrix4x4 entityMatrix = text.GetMatrixObjectToView();
				
				for (int i = 0; i < textValue.Length; i++)
				{
					char c = textValue[i];
					// Line breaks and tabs are drawn as spaces, so the text stays on a single
					// line.
					if (textValue[i] == '\n'
						|| textValue[i] == '\r'
						||textValue[i] == '\t')
					{
						c = ' ';
					}

					// Characters beyond the font's table are skipped without advancing the pen.
					if (c >= font.Chars.Length)
					{
						continue;
					}
					
					AngelFont.Character textChar = font.Chars[c];
					
					float xOffset = textChar.xoffset * scaleX;
					float yOffset = textChar.yoffset * scaleY;
					
					float xAdvance = textChar.xadvance * scaleX;
					
					float charWidth = textChar.width * scaleX;
					float charHeight = textChar.height * scaleY;

					Quad q = GetNextQuadForSetup();

					// Y is negated because font offsets grow downward while object space grows
					// upward.
					q.m_vertex1 = entityMatrix.MultiplyPoint(new Vector3(nextX + xOffset, -(nextY + yOffset), 0.0f));
					q.m_vertex2 = entityMatrix.MultiplyPoint(new Vector3(nextX + xOffset + charWidth, -(nextY + yOffset), 0.0f));
					q.m_vertex3 = entityMatrix.MultiplyPoint(new Vector3(nextX + xOffset, -(nextY + yOffset + charHeight), 0.0f));
					q.m_vertex4 = entityMatrix.MultiplyPoint(new Vector3(nextX + xOffset + charWidth, -(nextY + yOffset + charHeight), 0.0f));
					
					// Special characters keep their own texture colours, using a white tint with
					// only the text's alpha applied.
					if (Texts.IsGoldOrDiamondSpecialCharacter(c))
					{
						q.m_colour = new Color(1.0f, 1.0f, 1.0f, text.Colour.a);
					}
					else
					{
						q.m_colour = text.Colour;
					}

					q.m_uMin = (FixedPoint)(textChar.x * uvStep);
					q.m_vMin = (FixedPoint)(textChar.y * vvStep);
					q.m_uMax = (FixedPoint)((textChar.x + textChar.width) * uvStep);
					q.m_vMax = (FixedPoint)((textChar.y - textChar.height) * vvStep);

					AddQuad(fontTexture, q);

					nextX += xAdvance;
				}
				
				continue;
			}
			
			Rectangle2D rect2D = entity as Rectangle2D;
			if (rect2D != null)
			{
				Quad q = GetNextQuadForSetup();
				
				Matrix4x4 entityMatrix = rect2D.GetMatrixObjectToView();
				
				float halfWidth = rect2D.Width.ToFloat() * 0.5f;
				float halfHeight = rect2D.Height.ToFloat() * 0.5f;
				
				q.m_vertex1 = entityMatrix.MultiplyPoint(new Vector3(-halfWidth, -halfHeight, 0.0f));
				q.m_vertex2 = entityMatrix.MultiplyPoint(new Vector3(halfWidth, -halfHeight, 0.0f));
				q.m_vertex3 = entityMatrix.MultiplyPoint(new Vector3(-halfWidth, halfHeight, 0.0f));
				q.m_vertex4 = entityMatrix.MultiplyPoint(new Vector3(halfWidth, halfHeight, 0.0f));
				
				// Alpha comes from rect2D.Alpha rather than from Colour.a.
				q.m_colour = new Color(rect2D.Colour.r, rect2D.Colour.g, rect2D.Colour.b, rect2D.Alpha.ToFloat());
				
				// UVs are inset by one texel on each side, so sampling stays away from the
				// texture's edges.
				FixedPoint uvOffsetX = (FixedPoint)(1f / m_texWhite.RealWidth);
				FixedPoint uvOffsetY = (FixedPoint)(1f / m_texWhite.RealHeight);
				q.m_uMin = (FixedPoint)0 + uvOffsetX;
				q.m_vMin = (FixedPoint)0 + uvOffsetY;
				q.m_uMax = (FixedPoint)1 - uvOffsetX;
				q.m_vMax = (FixedPoint)1 - uvOffsetY;
				
				AddQuad(m_texWhite, q);
				
				continue;
			}
		}
		
		// Flushes the last batch, which no texture change has triggered.
		RenderAllBatchedQuads();
	}
}
