/*
 * Runs an XNA-style game inside Unity and turns its queued sprite draws into Unity meshes. Start
 * builds the staging buffers and the game, handing it the DrawQueue before Begin, and FixedUpdate
 * steps the game and the WorkQueue. After the camera renders, OnPostRender lets the game fill the
 * queue. DrawSprites then batches consecutive matching sprites into quads in shared vertex, UV and
 * index arrays, and DrawTheMesh flushes them into pooled meshes drawn into one of two render
 * textures. Effect calls blit between the two textures, and OnRenderImage copies the current one
 * to the screen.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework.Media;

using UnityEngine;

public class XNALauncher : MonoBehaviour {
	Microsoft.Xna.Framework.Game game;
	DrawQueue drawQueue;
	
	public static bool app_focus = true;
	public static bool app_pause = false;
	
	/// <summary>
	/// Counts OnRenderImage calls that return without blitting; starting at 2, the first two calls
	/// leave the destination unwritten.
	/// </summary>
	static int skip = 2;
	
	void Start() {
		WorkQueue.main = Thread.CurrentThread;
	
		// called on main thread
		
		Application.targetFrameRate = 60;
		Application.runInBackground = true;
		
		MediaPlayer.AudioSource = gameObject.AddComponent<AudioSource>();
		
		// Scratch arrays indexed by exact element count, since a Unity Mesh takes the whole array
		// it is given; up to 600 vertices or UVs and 900 indices reuse a cached array, and larger
		// counts allocate a new one per flush.
		tempVertArray = new Vector3[601][];
		tempUvArray = new Vector2[601][];
		tempTriArray = new int[901][];

		// One batch of staging: 4097 vertices hold 1024 quads of 4 and 6145 indices hold 1024
		// quads of 6; DrawSprites flushes before either would overflow.
		vertArray = new Vector3[4097];
		uvArray = new Vector2[4097];
		triArray = new int[6145];
		vertIndex = 0;
		uvIndex = 0;
		triIndex = 0;
	
		drawQueue = new DrawQueue();

		game = new TheBridge.GameElements.GameWorld();
		game.DrawQueue = drawQueue;
		game.Begin();
	}

	static int workDone = 0;

	void FixedUpdate() {
		WorkQueue.main = Thread.CurrentThread;
		
		game.Update(null);
		workDone = WorkQueue.Update();
	}
	
	Shader shader;
	int buf = 0;
	RenderTexture[] m_buffer;
	int m_bufferWidth;
	int m_bufferHeight;

	/// <summary>
	/// Reused each frame in order: meshidx and the local k restart at 0 per DrawSprites call, and a
	/// Mesh or Material is added only when a frame needs more than any earlier one.
	/// </summary>
	List<Mesh> meshpool = new List<Mesh>();
	List<Material> matpool = new List<Material>();
	int meshidx;

	Vector3[] vertArray;
	Vector2[] uvArray;
	int[] triArray;
	int vertIndex, uvIndex, triIndex;

	Vector3[][] tempVertArray;
	Vector2[][] tempUvArray;
	int[][] tempTriArray;
	
	void DrawSprites() {
		if (Screen.width != game.GraphicsDevice.PresentationParameters.BackBufferWidth || Screen.height != game.GraphicsDevice.PresentationParameters.BackBufferHeight) {
			game.GraphicsDevice.PresentationParameters.BackBufferWidth = Screen.width;
			game.GraphicsDevice.PresentationParameters.BackBufferHeight = Screen.height;
			game.GraphicsDevice.Viewport = new Microsoft.Xna.Framework.Graphics.Viewport(0, 0, Screen.width, Screen.height);
		}

		if (Camera.main != null) {
			// Unity's orthographic size is half the visible height, so this gives one world unit
			// per screen pixel.
			Camera.main.orthographicSize = Screen.height / 2;
		}

		buf = 0;
		
		if (m_buffer == null || m_bufferWidth != Screen.width || m_bufferHeight != Screen.height) {
			m_buffer = new RenderTexture[2];
			m_bufferWidth = Screen.width;
			m_bufferHeight = Screen.height;
			int depth = 0;
			var format = RenderTextureFormat.ARGB32;
			
			for (int i = 0; i < m_buffer.Length; i++) {
				m_buffer[i] = new RenderTexture(m_bufferWidth, m_bufferHeight, depth, format);
			}
		}
		
		Graphics.SetRenderTarget(m_buffer[buf]);
		
		if (shader == null) {
			shader = Shader.Find("Shaders/SpriteShader");
		}
		
		meshidx = 0;
		int k = 0;

		float z = 500;
		Rect ur = new Rect();
		Color color;

		Matrix4x4 xform = new Matrix4x4();
		Matrix4x4 prevCamera = new Matrix4x4();
		Vector3 sc = new Vector3(1, 1, 1);
		Vector3 scc = new Vector3(1, -1, 1);
		
		Matrix4x4 loc = new Matrix4x4();
		Vector3 mov = new Vector3();
		Matrix4x4 flip = new Matrix4x4();
		
		Vector3 loc0 = new Vector3();
		Vector2 uv0 = new Vector2(), uv1 = new Vector2(), uv2 = new Vector2(), uv3 = new Vector2();
		
		// mloc shifts by half the screen and then flips y, turning top-left-origin, y-down pixels
		// into the centred y-up camera space; on 800x600, (0,0) becomes (-400,-300) and then
		// (-400,300), the top-left corner.
		mov.x = -Screen.width / 2;
		mov.y = -Screen.height / 2;
		mov.z = 0;
		
		loc.SetTRS(mov, Quaternion.identity, sc);
		flip.SetTRS(Vector3.zero, Quaternion.identity, scc);
		
		Matrix4x4 mloc = flip * loc;		

		var callqueue = drawQueue.LastSpriteQueue;
		var count = callqueue.Count;
		
		// Because the loop increment assigns prev, it is the preceding queue entry even when that
		// entry was skipped; the i != 0 test keeps the default value out of the comparison.
		DrawSpriteCall call, prev = new DrawSpriteCall();
		var verts = new Vector3[4];
		
		for (var i = 0; i < count; prev = call, i++) {
			call = callqueue[i];

			// An effect flushes pending sprites, then renders the current buffer through the
			// effect material into the other buffer and makes that one current, e.g. buffer 0 is
			// blitted into 1 and buf becomes 1.
			if (call.effect != null) {
				DrawTheMesh(prevCamera);
				
				var mat = call.effect.Realize();
				int obuf = (buf + 1) % m_buffer.Length;
				
				Graphics.Blit(m_buffer[buf], m_buffer[obuf], mat);

				buf = obuf;
				continue;
			}
			
			var texture = call.Texture2D;
			
			if (texture == null || texture.UnityTexture == null) {
				continue;
			}
			
			float viewx = call.viewport.X, viewy = call.viewport.Y;
			
			float bufferWidth = texture.UnityTexture.width, bufferHeight = texture.UnityTexture.height;
			
			Material pass;
			TextureWrapMode mode = TextureWrapMode.Clamp;
			
			// Without a source rectangle the whole texture is used; otherwise it is normalised by
			// texture size, e.g. x 32 and width 64 on a 256-wide texture give 0.125 and 0.25, and
			// a width or height above 1 switches to repeat wrapping.
			if (!call.Source.HasValue) {
				ur.x = 0;
				ur.y = 0;
				ur.width = 1;
				ur.height = 1;
			} else {
				ur.x = call.Source.Value.X / bufferWidth;
				ur.y = call.Source.Value.Y / bufferHeight;
				ur.width = call.Source.Value.Width / bufferWidth;
				ur.height = call.Source.Value.Height / bufferHeight;
				
				if (ur.width > 1 || ur.height > 1) {
					mode = TextureWrapMode.Repeat;
				}
			}
			
			// A sprite joins the current batch only if texture, colour and camera match the
			// previous entry and the texture already has the needed wrap mode; otherwise the batch
			// is flushed and the next pooled material is set up and activated with SetPass.
			bool sharedMaterial = (i != 0 && prev.Texture2D != null && prev.Texture2D.UnityTexture == call.Texture2D.UnityTexture) 
				&& texture.UnityTexture.wrapMode == mode
				&& prev.Color == call.Color
				&& prev.Camera == call.Camera;
			
			if (!sharedMaterial) {
				DrawTheMesh(prevCamera);
				
				if (k >= matpool.Count) {
					matpool.Add(new Material(shader));
				}
				
				pass = matpool[k]; k++;
				
				texture.UnityTexture.wrapMode = mode;
				
				color.r = call.Color.X;
				color.g = call.Color.Y;
				color.b = call.Color.Z;
				color.a = call.Color.W;
				
				pass.mainTexture = call.Texture2D.UnityTexture;
				pass.SetColor("_Color", color);
				pass.SetPass(0);
			}
			
			// draw sprites to triangles
			
			float w = ur.width * bufferWidth, h = ur.height * bufferHeight;
			
			float scale = call.Scale;
			
			bool flipX = call.SpriteEffects == Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

			// Quad corners in pixels relative to the sprite origin, w by h being the source
			// region's size, then scaled about the origin.
			verts[0].x = 0 - call.Origin.X;
			verts[0].y = 0 - call.Origin.Y;
			verts[0].z = 0;
			
			verts[1].x = w - call.Origin.X;
			verts[1].y = 0 - call.Origin.Y;
			verts[1].z = 0;
			
			verts[2].x = 0 - call.Origin.X;
			verts[2].y = h - call.Origin.Y;
			verts[2].z = 0;

			verts[3].x = w - call.Origin.X;
			verts[3].y = h - call.Origin.Y;
			verts[3].z = 0;
			
			verts[0] *= scale;
			verts[1] *= scale;
			verts[2] *= scale;
			verts[3] *= scale;
			
			// Source rectangles count y down from the top while Unity UVs count up, hence 1 minus
			// y; uv0 and uv1 are the right edge, uv2 and uv3 the left, uv0 and uv2 the top.
			uv0.x = ur.x + ur.width;
			uv0.y = 1 - ur.y;

			uv1.x = ur.x + ur.width;
			uv1.y = 1 - (ur.y + ur.height);

			uv2.x = ur.x + 0;
			uv2.y = 1 - ur.y;

			uv3.x = ur.x + 0;
			uv3.y = 1 - (ur.y + ur.height);
			
			// With a non-zero viewport Y, sprites are clipped at Position.Y plus local y equal to
			// 0, in their unrotated frame: if the bottom edge sum is at most 0 the sprite is
			// dropped, and if it crosses 0 its top corners and top UVs move down; e.g. top -10 at
			// Position.Y 4 gives shift 6 and a new top of -4.
			if (viewy != 0) {
				if (verts[3].y + call.Position.Y <= 0) {
					continue;
				}

				float shift = -(verts[0].y + call.Position.Y);
				
				if (shift >= 0) {
					verts[0].y += shift;
					verts[1].y += shift;
	
					float uvshift = shift / bufferHeight;
					
					uv0.y -= uvshift / scale;
					uv2.y -= uvshift / scale;
				}
			}
			
			if (vertIndex + 4 > vertArray.Length || triIndex + 6 > triArray.Length) {
				DrawTheMesh(prevCamera);
			}
			
			if (flipX) {
				uvArray[uvIndex].x = uv0.x; uvArray[uvIndex++].y = uv2.y;
				uvArray[uvIndex].x = uv2.x; uvArray[uvIndex++].y = uv0.y;
				uvArray[uvIndex].x = uv1.x; uvArray[uvIndex++].y = uv3.y;
				uvArray[uvIndex].x = uv3.x; uvArray[uvIndex++].y = uv1.y;
			} else {
				uvArray[uvIndex].x = uv2.x; uvArray[uvIndex++].y = uv2.y;
				uvArray[uvIndex].x = uv0.x; uvArray[uvIndex++].y = uv0.y;
				uvArray[uvIndex].x = uv3.x; uvArray[uvIndex++].y = uv3.y;
				uvArray[uvIndex].x = uv1.x; uvArray[uvIndex++].y = uv1.y;
			}
			
			loc0.x = call.Position.X + viewx;
			loc0.y = call.Position.Y + viewy;
			loc0.z = z;

			xform.SetTRS(loc0, Quaternion.Euler(0, 0, call.Rotation * Mathf.Rad2Deg), sc);
			
			// The flush draws the whole batch with this matrix, which is sound because the camera
			// is part of the sharing test; the game camera is applied before mloc.
			prevCamera = mloc * call.Camera;
			
			for (int j = 0; j < 4; j++) {
				verts[j] = xform.MultiplyPoint3x4(verts[j]);
			}
			
			int io = vertIndex;
			
			vertArray[vertIndex++] = verts[0];
			vertArray[vertIndex++] = verts[1];
			vertArray[vertIndex++] = verts[2];
			vertArray[vertIndex++] = verts[3];
			
			triArray[triIndex++] = io + 0;
			triArray[triIndex++] = io + 2;
			triArray[triIndex++] = io + 1;
			triArray[triIndex++] = io + 2;
			triArray[triIndex++] = io + 3;
			triArray[triIndex++] = io + 1;
			
			z += 0.5f;
		}
		
		DrawTheMesh(prevCamera);
	}
	
	void DrawTheMesh(Matrix4x4 xform) {
		if (vertIndex == 0) {
			return;
		}
		
		if (meshidx >= meshpool.Count) {
			meshpool.Add(new Mesh());
		}
		
		var msh = meshpool[meshidx];
		meshidx++;

		// Clearing first when the mesh shrinks stops its old triangles from indexing past the new,
		// shorter vertex array.
		if (msh.vertexCount > vertIndex) {
			msh.Clear();
		}
		
		if (vertIndex >= tempVertArray.Length) {
			var vertTemp = new Vector3[vertIndex];
			Array.Copy(vertArray, vertTemp, vertIndex);
			msh.vertices = vertTemp;
		} else {
			if (tempVertArray[vertIndex] == null) {
				tempVertArray[vertIndex] = new Vector3[vertIndex];
			}
			
			Array.Copy(vertArray, tempVertArray[vertIndex], vertIndex);
			msh.vertices = tempVertArray[vertIndex];
		}

		if (uvIndex >= tempUvArray.Length) {
			var uvTemp = new Vector2[uvIndex];
			Array.Copy(uvArray, uvTemp, uvIndex);
			msh.uv = uvTemp;
		} else {
			if (tempUvArray[uvIndex] == null) {
				tempUvArray[uvIndex] = new Vector2[uvIndex];
			}

			Array.Copy(uvArray, tempUvArray[uvIndex], uvIndex);
			msh.uv = tempUvArray[uvIndex];
		}

		if (triIndex >= tempTriArray.Length) {
			var triTemp = new int[triIndex];
			Array.Copy(triArray, triTemp, triIndex);
			msh.triangles = triTemp;
		} else {
			if (tempTriArray[triIndex] == null) {
				tempTriArray[triIndex] = new int[triIndex];
			}

			Array.Copy(triArray, tempTriArray[triIndex], triIndex);
			msh.triangles = tempTriArray[triIndex];
		}

		msh.RecalculateNormals();

		// Draws immediately with the material last activated by SetPass.
		Graphics.DrawMeshNow(msh, xform);
		
		vertIndex = 0;
		uvIndex = 0;
		triIndex = 0;
	}

	void OnPostRender() {
		// called on main thread
		
		game.Draw(null);
		
		drawQueue.Clear();
		DrawSprites();
	}

	void OnApplicationQuit() {
		TheBridge.GameElements.GameWorld.OnExitShutDown();
	}
	
	void OnApplicationPause(bool pauseStatus) {
		app_pause = pauseStatus;
	}

	void OnApplicationFocus(bool focusStatus) {
		app_focus = focusStatus;
	}
	
	/// <summary>
	/// Shows whichever buffer the last effect pass left current.
	/// </summary>
	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if (skip > 0) {
			skip--;
			return;
		}
		
		Graphics.Blit(m_buffer[buf], destination);
	}
}
