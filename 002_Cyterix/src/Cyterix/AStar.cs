/*
 * Finds a least-cost four-way path across a grid of terrain codes with A*, where each code is an
 * index into a cost table. The constructor stores the grid, the cost table and the two endpoints,
 * and derives a heuristic scale from the grid's average cost. AStarSearch then calls getNeighbors,
 * the cost estimate and the step cost in turn. It keeps a sorted PQ for ordering and
 * location-keyed hashtables for open and closed lookups, and solve turns the goal node's parent
 * chain into the path. Nested classes hold the terrain codes, grid coordinates, search nodes, the
 * queue and an empty Agent type; passing any agent switches both costs to 1.
 */
using System;

namespace Cyterix
{
    using System.Collections;
	using CyterixSTL;
	using Hashtable = System.Collections.Hashtable;

	public class AStar
	{
		/// <summary>
		/// Scale for the heuristic: the grid's average terrain cost divided by 1.1, set once in the
		/// constructor.
		/// </summary>
		double typicalCost;
		/// <summary>
		/// Maps each Location to the Node currently queued for it, so AStarSearch can read a
		/// location's best known cost without scanning the PQ.
		/// </summary>
		Hashtable open;
		/// <summary>
		/// Maps each Location to the node already expanded there; an entry is dropped again when a
		/// cheaper route to that location turns up.
		/// </summary>
		Hashtable closed;
		
		int[][] grid;    //the grid from which to find path
		/// <summary>
		/// Cost per terrain code: grid values are used directly as indexes into this array.
		/// </summary>
		int[] costs;
		Location startLoc, goalLoc;
		
		/// <summary>
		/// The grid must be non-empty and rectangular, since the first row's length serves as the
		/// width here and in the bounds checks. Both tables are sized to the cell count, the most
		/// locations they can hold.
		/// </summary>
		public AStar(int[][] grid, int[] costs, Location startLoc, Location goalLoc){
			this.grid = grid;
			this.costs = costs;
			this.startLoc = startLoc;
			this.goalLoc = goalLoc;
			//h score will be computed as the product of a typical cost
			//and (Math.abs(goal.x - node.x) + Math.abs(goal.y - node.y))
			//the typical cost is the average terrain cost, modified somewhat
			typicalCost = getTypicalCost(new Location(0,0), new Location(grid.Length-1, grid[0].Length-1));
			
			//the main data structures of the algorithm
			open = new Hashtable(grid.Length * grid[0].Length);
			closed = new Hashtable(grid.Length * grid[0].Length);
		}
		
		//computes the average terrain cost over the given area
		private double getTypicalCost(Location startLoc, Location goalLoc){
			// The corners are normalised so the loops cover the rectangle however the two
			// locations are ordered.
			int stX = Math.Min(startLoc.x, goalLoc.x);
			int stY = Math.Min(startLoc.y, goalLoc.y);
			int enX = Math.Max(startLoc.x, goalLoc.x);
			int enY = Math.Max(startLoc.y, goalLoc.y);
			
			int count = 0, totalCost = 0;
			for (int r=stX; r<=enX; r++){
				for (int c=stY; c<=enY; c++){
					int idx = grid[r][c];
					// NOTHING cells are left out of both the sum and the count.
					if (idx != Constants.NOTHING){
						totalCost += costs[idx];
						count++;
					}
				}
			}
			// Dividing by 1.1 keeps the scale a little below the average cost. Example: cells
			// costing 1, 5 and 27 average 11, giving 10. If every cell is NOTHING, count is 0 and
			// the result is NaN.
			return (totalCost/(double)count / 1.1);
		}
		
		//computes path from startLoc to goalLoc using terrain costs
		//returns null if search fails
		public List<Node> AStarSearch(Agent agent){
			// This local queue orders nodes by totalCost and hides the open field; the field holds
			// the same nodes keyed by location, and both must be updated together.
			PQ open = new PQ();
			Node startNode = new Node();
			startNode.location = startLoc;
			//cost so far known to get to this node from start
			startNode.costFromStart = 0;
			//estimated best cost to get from start to goal through this node
			startNode.costToGoal = pathCostEstimate(startLoc, goalLoc, agent);
			//known + estimate
			startNode.totalCost = startNode.costFromStart + startNode.costToGoal;
			startNode.parent = null;
			open.add(startNode);
			this.open.Add(startNode.location, startNode);
			// Each pass expands the cheapest queued node; if the queue empties before the goal is
			// reached, the search returns null.
			while (open.size() > 0){
				Node current = open.pop();
				this.open.Remove(current.location);
				// The goal is tested when a node is popped, not when it is queued, so a cheaper
				// route found later can still replace a queued goal node.
				if (current.location.Equals(goalLoc)){ //if path is found
					return solve(current); //backtrack
				}
				List<Node> neighbors = getNeighbors(current);
				for (int i=0; i<neighbors.Count; i++){
					Node neighbor = neighbors[i];
					double costToGoal = pathCostEstimate(neighbor.location, goalLoc, agent);
					double costFromStart = current.costFromStart +
						traverseCost(current, neighbor, agent);
					double totalCost = costFromStart + costToGoal;
					Location neighborLoc = neighbor.location;
					// Location equality and hashing go by coordinates, so these lookups find the
					// entry for the same cell even though getNeighbors builds fresh objects.
					Node openNeighbor = (Node)this.open[neighborLoc];
					Node closedNeighbor = (Node)closed[neighborLoc];
					// A known entry costing no more than this route wins and the neighbour is
					// ignored; on a tie the earlier route is kept.
					if (openNeighbor != null && openNeighbor.totalCost <= totalCost){
						continue;
					}
					if (closedNeighbor != null && closedNeighbor.totalCost <= totalCost){
						continue;
					}
					neighbor.parent = current;
					neighbor.costFromStart = costFromStart;
					neighbor.costToGoal = costToGoal;
					neighbor.totalCost = neighbor.costFromStart + neighbor.costToGoal;
					
					// A cheaper route reopens a closed location: its closed entry is dropped so
					// that it is expanded again.
					if (closed[neighborLoc] != null){
						closed.Remove(neighborLoc);
					}
					// PQ.remove matches by location through Node.Equals, so the old queued node
					// for this cell is taken out before the new one is inserted in cost order.
					Node n =(Node) this.open[neighborLoc];
					if (n != null){
						open.remove(n);
						this.open.Remove(neighborLoc);
					}
					open.add(neighbor);
					this.open.Add(neighborLoc, neighbor);
				}
				// The current node is closed only after all its neighbours have been handled.
				closed.Add(current.location, current);
			}
			//no path found
			return null;
		}
		
		//returns list of adjacent grid nodes that can be reached from given node
		private List<Node> getNeighbors(Node node){
			Location loc = node.location;
			List<Node> neighbors = new List<Node>();
			// Only the four orthogonal steps are tried; there are no diagonal moves.
			addConditional(neighbors, loc, -1, 0);
			addConditional(neighbors, loc, 0, -1);
			addConditional(neighbors, loc, 0, 1);
			addConditional(neighbors, loc, 1, 0);
			return neighbors;
		}
		
		//helper method used by getNeighbors to add a location if it is in the grid
		private void addConditional(List<Node> addTo, Location loc, int x, int y){
			int newX = loc.x + x, newY = loc.y + y;
			// Steps off the grid are dropped; the y bound uses the first row's length.
			if (newX < 0 || newX >= grid.Length)
				return;
			if (newY < 0 || newY >= grid[0].Length)
				return;
			// SOLID and NOTHING cells block movement; every other code can be entered.
			if (grid[newX][newY] == Constants.SOLID || grid[newX][newY] == Constants.NOTHING)
				return;
			// The new node carries only its location; AStarSearch fills in its costs and parent.
			Node n = new Node();
			n.location = new Location(newX, newY);
			addTo.Add(n);
		}
		
		//estimates the cost of travel between start and goal nodes
		private double pathCostEstimate(Location start, Location goal, Agent agent){
			// Without an agent the estimate is typicalCost times the Manhattan distance, for
			// example 10 × (3 + 4) = 70; with any agent it is 1.
			if (agent == null){
				int xDiff = Math.Abs(goal.x - start.x), yDiff = Math.Abs(goal.y - start.y);
				return typicalCost * (xDiff + yDiff);
			}
			return 1;
		}
		
		//computes cost of traversing from current to newNode for given agent
		private double traverseCost(Node node, Node newNode, Agent agent){
			if (agent == null){
				Location nodeLoc = node.location;
				Location newLoc = newNode.location;
				int xDiff = Math.Abs(nodeLoc.x - newLoc.x), yDiff = Math.Abs(nodeLoc.y - newLoc.y);
				// The step cost is the cost of the cell entered plus 0.1 for each unit beyond one.
				// For the orthogonal steps from getNeighbors, xDiff + yDiff is 1, so the extra is
				// 0. With the default table, entering a TERRAIN2 cell costs 10.
				return costs[grid[newNode.location.x][newNode.location.y]] +
				0.1 * (xDiff + yDiff - 1);
			}
			return 1;
		}
		
			//traces back path found in A* search and returns it, with startNode first
			private List<Node> solve(Node node){
				// Walking the parent links and inserting each parent at the front gives the start
				// node first and the given node last; the start node is the one whose parent is
				// null.
				List<Node> list = new List<Node>();
				list.Add(node);
				while (node.parent != null){
					list.Insert(0, node.parent);
					node = node.parent;
				}
				return list;
			}

		#region "Class and Structs"

        public class Constants
        {
            public const int NOTHING = -1;      //not traversable
            public const int EMPTY = 0;
            public const int TERRAIN1 = 1;      //traversable but more costly
            public const int TERRAIN2 = 2;      //yet more costly
            public const int TERRAIN3 = 3;
            public const int TERRAIN4 = 4;
            public const int SOLID = 5;
            public const int START = 6;         //traversable but can't enter
            public const int FINISH = 7;        //traversable but can't enter
            public const int NUMCOLORS = 8;     //number of colors/terrain
            
            //returns costs of default terrain
            public static int[] getDefaultConstants(){
                // Indexed by terrain code: EMPTY costs 1; TERRAIN1 to TERRAIN4 cost 5, 10, 15 and
                // 100; SOLID gets NOTHING; START and FINISH both get the value of TERRAIN1, which
                // is 1.
                int[] costs = {1,5,10,15,100,NOTHING,TERRAIN1,TERRAIN1};
                return costs;
            }
        }
        
        //Location of node in grid
        public class Location{
            public int x, y;
            public Location(Int2 idx){
                this.x = idx.x;
                this.y = idx.y;
            }
            public Location(int x, int y){
                this.x = x;
                this.y = y;
            }
            public override bool Equals(Object obj){
                Location lo = (Location) obj;
                return (lo.x == this.x && lo.y == this.y);
            }
            public override int GetHashCode(){
                // Equal locations give equal hashes, which the location-keyed tables in
                // AStarSearch rely on.
                return 1000 * x + y;
            }
            public override string ToString(){
                return CyterixConvert.StringFormat("x: {0} y: {1}", x, y);
            }
        }
        
        //class for nodes in search tree
        public class Node{
            public Location location; //grid x,y
            public double costFromStart, costToGoal, totalCost;
            public Node parent;
            public override bool Equals(object obj){
                if (!(obj is Node))
                    return false;
                // Equality is by location only, which lets PQ.remove and PQ.contains find the
                // queued node for a cell.
                return location.Equals(((Node)obj).location);
            }
            public override int GetHashCode(){
                return base.GetHashCode();
            }
        }
        
        //PQ for A* algorithm
        public class PQ{
            /// <summary>
            /// Kept sorted by ascending totalCost, so the cheapest node is at index 0.
            /// </summary>
            private List<Node> q = new List<Node>();
            public Node pop(){
                // Callers must check size first, because popping an empty queue fails on the list
                // index.
                Node first = q[0];
                q.Remove(first);
                return first;
            }
            public void add(Node node){
                if (q.Count == 0){
                    q.Add(node);
                    return;
                }
                int i;
                for (i=0; i<q.Count; i++){
                    Node listNode = q[i];
                    // Inserting before the first node with an equal or higher cost puts a new node
                    // ahead of earlier nodes with the same cost. Example: with costs 3, 5, 5, a
                    // new node costing 5 goes to index 1.
                    if (listNode.totalCost >= node.totalCost){
                        q.Insert(i, node);
                        break;
                    }
                }
                // i equals the count only when the loop made no insert, so the node is appended as
                // the most costly.
                if (i==q.Count)
                    q.Add(node);
            }
            public bool contains(Node node){
                return q.Contains(node);
            }
            public void remove(Node node){
                q.Remove(node);
            }
            public int size(){
                return q.Count;
            }
        }
        
        //class for agent that will travel across grid
        public class Agent{
            
        }
		
		#endregion "Class and Structs"
	}
}
