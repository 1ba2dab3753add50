/*
 * Converts between integer grid cells and world positions using the configured origin and cell
 * scale. It also renders a region of the logic grid's occupancy map into a point-filtered texture.
 * GridVector2 is the cell coordinate type, and range checks and the default map come from
 * LogicGrid.instance.
 */
using UnityEngine;
using TALDAREN.Logic;

namespace TALDAREN
{
	public struct GridVector2
	{
		public int x;
		public int z;
		public GridVector2( int x, int z )
		{
			this.x = x;
			this.z = z;
		}

		public bool Equals( GridVector2 b )
		{
			return x == b.x && z == b.z;
		}
		public override string ToString()
		{
			return x.ToString() + "," + z.ToString();
		}

		public static GridVector2 operator+( GridVector2 a, GridVector2 b )
		{
			return new GridVector2( a.x + b.x, a.z + b.z );
		}
		
		public static GridVector2 operator-( GridVector2 a, GridVector2 b )
		{
			return new GridVector2( a.x - b.x, a.z - b.z );
		}
	}
	

	public class GridUtil : MonoBehaviour
	{
		static public float gridSize { get { return TALDARENConfig.gridScale; } }
		static public Vector3 gridOrigine { get { return TALDARENConfig.gridOrigine; } }

		static public Vector3 Grid2World( float x, float z )
		{
			// With origin (100,0,100) and scale 2, cell (3,4) maps to (106, 0, 108); y comes only
			// from the origin.
			return new Vector3( x, 0, z ) * gridSize + TALDARENConfig.gridOrigine;
		}
		static public Vector3 Grid2World( GridVector2 gridPos )
		{
			return Grid2World( (float)gridPos.x, (float)gridPos.z );
		}

        static public GridVector2 WoldToGrid(Vector3 pos)
        {
			Vector3 p = (pos - TALDARENConfig.gridOrigine) / gridSize;
			// The int cast truncates toward zero, so with origin x 100 and scale 2, world x 103
			// gives cell 1 and world x 99 gives 0 rather than -1.
			return new GridVector2( (int)p.x, (int)p.z );
        }

		static public void GetGridSize(out int width, out int length)
		{
			width = LogicGrid.instance.sizeX;
			length = LogicGrid.instance.sizeZ;
		}

		static public Texture2D GetGridTexture(int x, int z, int width, int height, int ignoreUnitId, int[,] targetMap = null )
		{
			var texture = new Texture2D( width, height, TextureFormat.ARGB32, false, false );
			texture.filterMode = FilterMode.Point;

			Color[] colors = new Color[width * height];
			int i = 0;
            int[,] map = targetMap == null ? LogicGrid.instance.map : targetMap;
			for ( int curX = x; curX < x + width; curX ++ )
			{
				for ( int curZ = z; curZ < z + height; curZ ++ )
				{
					var csv = new GridVector2( curX, curZ );
					if (false == isLogicGridRange(csv))
					{
						// Out-of-range cells are left transparent black.
						i ++;
						continue;
					}

					// Free cells (0) and cells holding the ignored unit id turn white, -1 turns
					// red, and any other id turns black.
					if (map[curX, curZ] == 0 || map[curX, curZ] == ignoreUnitId)
					{
						colors[i] = Color.white;
					}
					else if (map[curX, curZ] == -1)
					{
						colors[i] = Color.red;
					}
					else
					{
						colors[i] = Color.black;
					}
					i ++;
				}
			}
			texture.SetPixels(colors);
			texture.Apply();
			return texture;
		}

		static public bool isLogicGridRange(GridVector2 grid)
		{
			if (grid.x < 0 || grid.x >= LogicGrid.instance.sizeX
				|| grid.z < 0 || grid.z >= LogicGrid.instance.sizeZ)
			{
				return false;
			}
			return true;
		}
	}
}
