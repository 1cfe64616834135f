/*
 * Models a line segment between two 3D points for navigation geometry and classifies how two such
 * segments meet. The intersection tests project both edges onto the XZ plane, solve for the
 * parameters ua along memberEdge and ub along testEdge, and report the result as an
 * EdgeIntersection, an OnLinePosition or the raw factors. NearestPointsOnEdges works in full 3D
 * instead. Each edge caches its direction at construction and its midpoint on first read. It can
 * also record up to two border flags per end, keyed by the triangle indexes triIndex1 and
 * triIndex2, and its equality ignores endpoint order.
 */
using UnityEngine;

namespace AstarProcess
{
		public class Edge {
				/// <summary>
				/// How two edges meet. The bisect cases say which segment contains the crossing
				/// point, as traced in IntersectionTest.
				/// </summary>
				public enum LineClassification {
						Collinear,
						LinesIntersect,
						SegmentIntersect,
						A_BISECTS_B, // Line A bisects line B
						B_BISECTS_A,
						Paralell
				}

				public enum OnLinePosition {
						Right,
						Left,
						OnLine,
						Paralell
				}

				/// <summary>
				/// Result of the tests below. Each constructor leaves the fields it does not take
				/// at their defaults, so a result from DoesLinesIntersect has type Collinear and
				/// intersects false, and one from the single-argument constructor has pos Right.
				/// </summary>
				public class EdgeIntersection {
						public LineClassification type;
						public OnLinePosition pos;

						/// <summary>
						/// Crossing point computed along memberEdge and along testEdge. They agree
						/// in X and Z, but each takes Y from its own edge.
						/// </summary>
						public Vector3 intersectionA;
						public Vector3 intersectionB;

						/// <summary>
						/// True for every kind of crossing, including crossings outside one or both
						/// segments; only Collinear and Paralell give false.
						/// </summary>
						public bool intersects {
								get {
										return (type == LineClassification.LinesIntersect) || (type == LineClassification.SegmentIntersect) || (type == LineClassification.A_BISECTS_B) || (type == LineClassification.B_BISECTS_A);
								}
						}

						public bool segementsIntersects {
								get {
										return (type == LineClassification.SegmentIntersect);
								}
						}

						public EdgeIntersection (LineClassification t)
						{
								type = t;
						}

						public EdgeIntersection (LineClassification t, Vector3 a, Vector3 b)
						{
								type = t;
								intersectionA = a;
								intersectionB = b;
						}

						public EdgeIntersection (Vector3 a, Vector3 b, OnLinePosition p)
						{
								intersectionA = a;
								intersectionB = b;
								pos = p;
						}
				}

				public Vector3 endPointA;
				public Vector3 endPointB;

				/// <summary>
				/// Set once in the constructors as endPointB minus endPointA, with edgeVector
				/// keeping its X and Z. Changing the endpoints later does not update either field.
				/// </summary>
				public Vector3 edgeVector3D;
				public Vector2 edgeVector;

				public EdgeIntersection intersection;

				public AstarClasses.Node node;

				public int offset;

				public bool borderA1 = false;
				public bool borderA2 = false;
				public bool borderB1 = false;
				public bool borderB2 = false;

				/// <summary>
				/// Reads true if either triangle marked this end as border. The setter discards its
				/// value, so flags are set through SetBorderA.
				/// </summary>
				public bool borderA {
						get {
								return borderA1 || borderA2;
						}
						set {
						}
				}

				public bool borderB {
						get {
								return borderB1 || borderB2;
						}
						set {
						}
				}

				/// <summary>
				/// -1 means no triangle. SetBorderA and SetBorderB match their tris argument
				/// against these two.
				/// </summary>
				public int triIndex1 = -1;
				public int triIndex2 = -1;

				public Vector3 borderA1E;
				public Vector3 borderA2E;
				public Vector3 borderB1E;
				public Vector3 borderB2E;

				/// <summary>
				/// Marks end A as border for the triangle whose index equals tris and stores the
				/// given edge vector in the matching slot. The border argument is not read, so a
				/// match always sets the flag true. An index matching neither triangle only logs a
				/// warning.
				/// </summary>
				public void SetBorderA (bool border, int tris, Vector3 edge) {
						if (tris == triIndex1) {
								borderA1 = true;
								borderA1E = edge;
						} else if (tris == triIndex2) {
								borderA2 = true;
								borderA2E = edge;
						} else {
								UnityEngine.Debug.LogWarning ("The triangle index does not match : Parameter name 'tris' = " + tris + " This edge's triangle indexes are " + triIndex1 + " and " + triIndex2);
						}
				}

				public void SetBorderB (bool border, int tris, Vector3 edge) {
						if (tris == triIndex1) {
								borderB1 = true;
								borderB1E = edge;
						} else if (tris == triIndex2) {
								borderB2 = true;
								borderB2E = edge;
						} else {
								UnityEngine.Debug.LogWarning ("The triangle index does not match : Parameter name 'tris' = " + tris + " This edge's triangle indexes are " + triIndex1 + " and " + triIndex2);
						}
				}

				public Edge Merge (Edge rhs) {
						return this;
				}

				/// <summary>
				/// Vector3.zero marks the midpoint as not yet computed, so an edge centred on the
				/// origin recomputes it on each read. Endpoints moved after the first read are not
				/// reflected.
				/// </summary>
				private Vector3 _center = Vector3.zero;

				public Vector3 center {
						get {
								if (_center != Vector3.zero) {
										return _center;
								}
								_center = (endPointA + endPointB) / 2;
								return _center;
						}
				}

				public Edge(Vector3 endPointA, Vector3 endPointB) {
						this.endPointA = endPointA;
						this.endPointB = endPointB;
						edgeVector3D = endPointB - endPointA;
						edgeVector = new Vector2(edgeVector3D.x, edgeVector3D.z);
				}

				public Edge(Vector3 endPointA, Vector3 endPointB,AstarClasses.Node node) {
						this.endPointA = endPointA;
						this.endPointB = endPointB;
						edgeVector3D = endPointB - endPointA;
						edgeVector = new Vector2(edgeVector3D.x, edgeVector3D.z);
						this.node = node;
				}

				public void Debug(Color c)
				{
						UnityEngine.Debug.DrawLine(endPointA, endPointB, c);
				}

				public void DebugWarning()
				{
						UnityEngine.Debug.DrawLine(endPointA, endPointB, new Color(1.0f, 0.5f, 0.0f));
				}

				public void DebugError()
				{
						UnityEngine.Debug.DrawLine(endPointA, endPointB, new Color(1.0f, 0.0f, 0.0f));
				}

				/// <summary>
				/// Endpoint order does not matter, so A-B equals B-A. A null operand
				/// equals only another null.
				/// </summary>
				public static bool operator == (Edge lhs, Edge rhs)
				{
						if (System.Object.ReferenceEquals (lhs, rhs)) {
								return true;
						}
						// Casting to object compares references, so this check does not call the
						// overloaded operator again.
						if ((System.Object)lhs == null || (System.Object)rhs == null) {
								return false;
						}
						// Each endpoint of lhs must equal some endpoint of rhs, so (p,q) equals
						// (q,p). Unity's Vector3 == allows a tiny tolerance, so nearly identical
						// points count as equal.
						return (lhs.endPointA == rhs.endPointA || lhs.endPointA == rhs.endPointB) && (lhs.endPointB == rhs.endPointA || lhs.endPointB == rhs.endPointB);
				}

				public static bool operator != (Edge lhs, Edge rhs)
				{
						if (System.Object.ReferenceEquals (lhs, rhs)) {
								return false;
						}
						if ((System.Object)lhs == null || (System.Object)rhs == null) {
								return true;
						}
						return (lhs.endPointA == rhs.endPointA) ? lhs.endPointB != rhs.endPointB : (lhs.endPointA != rhs.endPointB || lhs.endPointB != rhs.endPointA);
				}

				public override bool Equals (System.Object obj)
				{
						// If parameter is null return false.
						if (obj == null)
						{
								return false;
						}

						// If parameter cannot be cast to Edge return false.
						Edge e2d = obj as Edge;
						if ((System.Object)e2d == null)
						{
								return false;
						}

						// Return true if the fields match:
						return (endPointA == e2d.endPointA || endPointA == e2d.endPointB) && (endPointB == e2d.endPointA || endPointB == e2d.endPointB);
				}

				public override int GetHashCode ()
				{
						// Sums all six coordinates, so swapping endpoints keeps the hash, as
						// Equals requires. The cast truncates toward zero, e.g.
						// (0.4,0,0)-(0.5,0,0) hashes to 0.
						return (int)(endPointA.x + endPointB.x + endPointA.y + endPointB.y + endPointA.z + endPointB.z);
				}

				public Edge () {
				}

				/// <summary>
				/// Returns a copy shortened by rad at each end. E.g. a length-10 edge with rad 3
				/// keeps the span from 3 to 7; if rad is 5 or more, it instead keeps the middle
				/// tenth, from 4.5 to 5.5.
				/// </summary>
				public Edge TurningRadius (float rad)
				{
						float dist = edgeVector3D.magnitude;
						Vector3 unit = edgeVector3D / dist;

						Edge res;

						if (rad * 2 >= dist) {
								res = new Edge (endPointA + edgeVector3D * 0.45f, endPointB - edgeVector3D * 0.45f);
						} else {
								res = new Edge (endPointA + unit * rad, endPointB - unit * rad);
						}
						return res;
				}

				/// <summary>
				/// Solves A1 + ua*(B1-A1) = A2 + ub*(B2-A2) in X and Z. numerb is the cross product
				/// of the two directions and is zero when they are parallel; if numera is then also
				/// zero, the edges are collinear. E.g. member (0,0,0)-(2,0,0) and test
				/// (1,0,-1)-(1,0,1) give numera 2, vertTwo 2 and numerb 4, so ua = ub = 0.5, which
				/// is a SegmentIntersect at (1,0,0).
				/// </summary>
				public static EdgeIntersection IntersectionTest (Edge memberEdge, Edge testEdge) {
						Vector2 p1 = new Vector2 (memberEdge.endPointA.x, memberEdge.endPointA.z);
						Vector2 p2 = new Vector2 (memberEdge.endPointB.x, memberEdge.endPointB.z);
						Vector2 p3 = new Vector2 (testEdge.endPointA.x, testEdge.endPointA.z);
						Vector2 p4 = new Vector2 (testEdge.endPointB.x, testEdge.endPointB.z);

						float x1 = p1.x - p3.x;
						float y1 = p1.y - p3.y;

						float x2 = p4.x - p3.x;
						float y2 = p4.y - p3.y;

						float x3 = p2.x - p1.x;
						float y3 = p2.y - p1.y;

						float numera = y1 * x2 - x1 * y2;
						float numerb = x3 * y2 - y3 * x2;
						if (numerb == 0) 
						{
								if (numera == 0) {
										//The line segments intersect at an infinite number of points, see the point check
										return new EdgeIntersection (LineClassification.Collinear);
								} else 
								{
										//Parrallel, piss off.
										return new EdgeIntersection (LineClassification.Paralell);
								}
						}

						float vertTwo = x3 * y1 - x1 * y3;

						float ua = numera / numerb;
						float ub = vertTwo / numerb;
						Vector3 inter1 = memberEdge.endPointA + (memberEdge.endPointB - memberEdge.endPointA) * ua;
						Vector3 inter2 = testEdge.endPointA + (testEdge.endPointB - testEdge.endPointA) * ub;

						if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1) {
								return new EdgeIntersection (LineClassification.SegmentIntersect, inter1, inter2);
						}
						//Check if line segment A bisects line B
						if (ub >= 0 && ub <= 1) {
								return new EdgeIntersection (LineClassification.A_BISECTS_B, inter1, inter2);
						}

						if (ua >= 0 && ua <= 1) {
								return new EdgeIntersection (LineClassification.B_BISECTS_A, inter1, inter2);
						}

						return new EdgeIntersection (LineClassification.LinesIntersect, inter1, inter2);
				}

				/// <summary>
				/// Computes only ua. Left means the crossing lies before memberEdge's endPointA on
				/// its line, Right means beyond endPointB, and OnLine means within the segment;
				/// parallel and collinear edges both give Paralell.
				/// </summary>
				public static OnLinePosition DoesLinesIntersectFast(Edge memberEdge, Edge testEdge) {
						Vector2 p1 = new Vector2(memberEdge.endPointA.x, memberEdge.endPointA.z);
						Vector2 p2 = new Vector2(memberEdge.endPointB.x, memberEdge.endPointB.z);
						Vector2 p3 = new Vector2(testEdge.endPointA.x, testEdge.endPointA.z);
						Vector2 p4 = new Vector2(testEdge.endPointB.x, testEdge.endPointB.z);

						float x1 = p1.x - p3.x;
						float y1 = p1.y - p3.y;

						float x2 = p4.x - p3.x;
						float y2 = p4.y - p3.y;

						float x3 = p2.x - p1.x;
						float y3 = p2.y - p1.y;

						float numera = y1 * x2 - x1 * y2;
						float numerb = x3 * y2 - y3 * x2;
						if (numerb == 0) 
						{
								return OnLinePosition.Paralell;
						}
						float ua = numera / numerb;
						if (ua < 0)
						{
								return OnLinePosition.Left;
						}else if (ua > 1)
						{
								return OnLinePosition.Right;
						} else 
						{
								return OnLinePosition.OnLine;
						}
				}

				/// <summary>
				/// Like DoesLinesIntersectFast but also returns both crossing points. Parallel
				/// edges give zero points with Paralell, and ub does not affect the position.
				/// </summary>
				public static EdgeIntersection DoesLinesIntersect (Edge memberEdge, Edge testEdge) {
						Vector2 p1 = new Vector2 (memberEdge.endPointA.x, memberEdge.endPointA.z);
						Vector2 p2 = new Vector2 (memberEdge.endPointB.x, memberEdge.endPointB.z);
						Vector2 p3 = new Vector2 (testEdge.endPointA.x, testEdge.endPointA.z);
						Vector2 p4 = new Vector2 (testEdge.endPointB.x, testEdge.endPointB.z);

						float x1 = p1.x - p3.x;
						float y1 = p1.y - p3.y;

						float x2 = p4.x - p3.x;
						float y2 = p4.y - p3.y;

						float x3 = p2.x - p1.x;
						float y3 = p2.y - p1.y;

						float numera = y1 * x2 - x1 * y2;
						float numerb = x3 * y2 - y3 * x2;
						if (numerb == 0) 
						{
								return new EdgeIntersection(Vector3.zero,Vector3.zero,OnLinePosition.Paralell);
						}

						float vertTwo = x3 * y1 - x1 * y3;

						float ua = numera / numerb;
						float ub = vertTwo / numerb;
						Vector3 inter1 = memberEdge.endPointA + (memberEdge.endPointB - memberEdge.endPointA) * ua;
						Vector3 inter2 = testEdge.endPointA + (testEdge.endPointB - testEdge.endPointA) * ub;
						if (ua < 0) 
						{
								return new EdgeIntersection(inter1,inter2,OnLinePosition.Left);
						} else if (ua > 1)
						{
								return new EdgeIntersection(inter1,inter2,OnLinePosition.Right);
						} else
						{
								return new EdgeIntersection(inter1,inter2,OnLinePosition.OnLine);
						}
				}

				/** Faster lines intersection check. Only returns ua and ub - interpolation factors.
				 * This method assumes edges are on a Y normal plane and uses z and x components of endpoints as vector2 components
				 * \see DoesLinesIntersect
				 */
				public static Vector2 IntersectionFactorFast (Edge memberEdge, Edge testEdge) {
						Vector2 p1 = new Vector2 (memberEdge.endPointA.x, memberEdge.endPointA.z);
						Vector2 p2 = new Vector2 (memberEdge.endPointB.x, memberEdge.endPointB.z);
						Vector2 p3 = new Vector2 (testEdge.endPointA.x, testEdge.endPointA.z);
						Vector2 p4 = new Vector2 (testEdge.endPointB.x, testEdge.endPointB.z);

						float x1 = p1.x - p3.x;
						float y1 = p1.y - p3.y;

						float x2 = p4.x - p3.x;
						float y2 = p4.y - p3.y;

						float x3 = p2.x - p1.x;
						float y3 = p2.y - p1.y;

						float numera = y1 * x2 - x1 * y2;
						float numerb = x3 * y2 - y3 * x2;
						if (numerb == 0) {
								return new Vector2 (0, 0);
						}

						float vertTwo = x3 * y1 - x1 * y3;

						float ua = numera / numerb;
						float ub = vertTwo / numerb;
						return new Vector2 (ua, ub);
				}

				/// <summary>
				/// Rotates the direction a quarter turn, (x,y) to (y,-x), then normalizes; e.g.
				/// (0,3) gives (1,0). Unity returns zero when normalizing a near-zero vector.
				/// </summary>
				public static Vector2 GetNormal (Vector2 dir2D) {
						Vector2 res = Vector2.zero;
						res [0] = dir2D [1];
						res [1] = -dir2D [0];
						res = res.normalized;
						return res;
				}

				/// <summary>
				/// Returns only the parameter along this edge (0 at endPointA, 1 at endPointB), not
				/// a point.
				/// </summary>
				public float NearestPointOnEdges (Edge e2)
				{
						return NearestPointsOnEdges (this, e2).x;
				}
				
				/// <summary>
				/// Closest-point parameters for two segments in full 3D: returns (sc, tc), and the
				/// nearest points are e1.endPointA + sc*u and e2.endPointA + tc*v. The
				/// infinite-line solution is clamped to one segment, then the other parameter is
				/// recomputed. E.g. e1 (0,0,0)-(2,0,0) and e2 (1,1,-1)-(1,1,1) give a=4, b=0, c=4,
				/// d=-2, e=2, D=16 and sN=tN=8, so (0.5, 0.5).
				/// </summary>
				public static Vector2 NearestPointsOnEdges (Edge e1, Edge e2) {
						Vector3 u = e1.endPointB - e1.endPointA;
						Vector3 v = e2.endPointB - e2.endPointA;
						Vector3 w = e1.endPointA - e2.endPointA;

						float a = Vector3.Dot (u, u);
						float b = Vector3.Dot (u, v);
						float c = Vector3.Dot (v, v);
						float d = Vector3.Dot (u, w);
						float e = Vector3.Dot (v, w);
						float D = a * c - b * b;

						// sc = sN / sD, default sD = D >= 0
						float sc, sN, sD = D;
						// tc = tN / tD, default tD = D >= 0
						float tc, tN, tD = D;

						// compute the line parameters of the two closest points
						if (D < 0.05f) {
								// the lines are almost parallel
								sN = 0.0f;          // force using point endPointA on segment S1
								sD = 1.0f;          // to prevent possible division by 0.0 later
								tN = e;
								tD = c;
						} else {
								// get the closest points on the infinite lines
								sN = (b * e - c * d);
								tN = (a * e - b * d);
								if (sN < 0.0f) {        // sc < 0 => the s=0 edge is visible
										sN = 0.0f;
										tN = e;
										tD = c;
								} else if (sN > sD) {  // sc > 1 => the s=1 edge is visible
										sN = sD;
										tN = e + b;
										tD = c;
								}
						}

						if (tN < 0.0f) {            // tc < 0 => the t=0 edge is visible
								tN = 0.0f;
								// recompute sc for this edge
								if (-d < 0.0f) {
										sN = 0.0f;
								} else if (-d > a) {
										sN = sD;
								} else {
										sN = -d;
										sD = a;
								}
						} else if (tN > tD) {       // tc > 1 => the t=1 edge is visible
								tN = tD;
								// recompute sc for this edge
								if ((-d + b) < 0.0f) {
										sN = 0;
								} else if ((-d + b) > a) {
										sN = sD;
								} else {
										sN = (-d + b);
										sD = a;
								}
						}
						// finally do the division to get sc and tc
						sc = (Mathf.Abs(sN) < 0.05f ? 0.0f : sN / sD);
						tc = (Mathf.Abs(tN) < 0.05f ? 0.0f : tN / tD);
						return new Vector2(sc,tc);
				}
		}
}
