/*
 * Builds a rectangle GameObject with a MeshRenderer and a MeshFilter whose mesh is two triangles
 * over six unshared vertices. CreatePolygon asks CreateVertex for each corner. CreateVertex sizes
 * that corner in 2D and then calls ChangeVertex to place it on the XY or XZ plane. GetNormal
 * supplies the same normal for every vertex.
 */
using UnityEngine;

public class CyterixGraphics {
	private enum VertexIndex
	{
		BottomLeft = 0,
		TopLeft = 1,
		TopRight = 2,
		BottomRight = 3
	}
	
	public enum PolygonMode
	{
		XY, XZ
	}
	
	public enum PolygonCenterMode
	{
		Center,
		BottomCenter
	}
	
	public static GameObject CreatePolygon(string objName, Vector2 size, PolygonMode mode, PolygonCenterMode centerMode)
	{
		GameObject obj = new GameObject(objName);
		obj.AddComponent(typeof(MeshRenderer));
		MeshFilter meshFilter = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh mesh = meshFilter.mesh;
		
		Vector3[] vertices = new Vector3[6];
		Vector2[] uvs = new Vector2[6];
		Vector3[] normals = new Vector3[6];
		int[] triangles = new int[6];
		
		
		// Indices 0–2 form the triangle bottom-left, top-left, top-right, and 3–5 form top-right,
		// bottom-right, bottom-left, so the two corners the triangles share are stored twice. The
		// UVs map the rectangle's corners to the texture's corners.
		for(int i=0; i<6; i++){
			Vector3 vertex = Vector3.zero;
			Vector2 uv = Vector2.zero;
			
			if(i==0 || i==5)
			{
				vertex = CreateVertex(VertexIndex.BottomLeft, size, mode, centerMode);
				uv = new Vector2(0, 0);
			}
			else if (i==1)
			{
				vertex = CreateVertex(VertexIndex.TopLeft, size, mode, centerMode);
				uv = new Vector2(0, 1);
			}
			else if (i==2 || i==3)
			{
				vertex = CreateVertex(VertexIndex.TopRight, size, mode, centerMode);
				uv = new Vector2(1, 1);
			}
			else if (i ==4)
			{
				vertex = CreateVertex(VertexIndex.BottomRight, size, mode, centerMode);
				uv = new Vector2(1, 0);
			}
			
			vertices[i] = vertex;
			uvs[i] = uv;
			triangles[i] = i;
			
			normals[i] = GetNormal(mode);
		}
		
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.normals = normals;
		
		return obj;
	}
	
	
	private static Vector3 CreateVertex(VertexIndex index, Vector2 size, PolygonMode mode, PolygonCenterMode centerMode)
	{
		Vector3 vertex = Vector3.zero;
		
		// The default 0.5 centres the rectangle vertically. BottomCenter instead puts the bottom
		// corners at height 0 and the top corners at full height, so size (2, 4) gives y from -2
		// to 2 or from 0 to 4, while x stays ±1 in both modes.
		float multiplyValue = 0.5f;
		
		if(centerMode == PolygonCenterMode.BottomCenter)
		{
			if(index == VertexIndex.BottomLeft || index == VertexIndex.BottomRight)
			{
				multiplyValue = 0f;
			}
			else
			{
				multiplyValue = 1f;
			}
		}
		
		
		if(index == VertexIndex.BottomLeft)
		{
			vertex.x = (-1f * size.x) * 0.5f;
			vertex.y = (-1f * size.y) * multiplyValue;
		}
		else if (index == VertexIndex.TopLeft)
		{
			vertex.x = (-1f * size.x) * 0.5f;
			vertex.y = (1f * size.y) * multiplyValue;
		}
		else if (index == VertexIndex.TopRight)
		{
			vertex.x = (1f * size.x) * 0.5f;
			vertex.y = (1f * size.y) * multiplyValue;
		}
		else if (index == VertexIndex.BottomRight)
		{
			vertex.x = (1f * size.x) * 0.5f;
			vertex.y = (-1f * size.y) * multiplyValue;
		}
		
		vertex = ChangeVertex(vertex, mode);
		
		return vertex;
	}
	
	private static Vector3 ChangeVertex(Vector3 vertex, PolygonMode mode)
	{
		Vector3 returnVertex = Vector3.zero;
		if(mode == PolygonMode.XY)
		{
			returnVertex.x = vertex.x;
			returnVertex.y = vertex.y;
		}
		else if (mode == PolygonMode.XZ)
		{
			returnVertex.x = vertex.x;
			returnVertex.z = vertex.y;
		}
		return returnVertex;
	}
	
	private static Vector3 GetNormal(PolygonMode mode)
	{
		if(mode == PolygonMode.XY) {
			return (Vector3.forward * -1f);
		}
		else if (mode == PolygonMode.XZ) {
			return Vector3.up;
		}
		// Any other mode value falls back to the XZ normal.
		return Vector3.up;
	}
	
}
