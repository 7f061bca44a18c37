/*
 * Produces a square greyscale height texture from a seeded random generator. GenerateHeightMap
 * runs the diamond-square builder and then raises HeightMapUpdated, so listeners are told after
 * heightMap has been replaced. Each builder fills a float grid its own way, then smooths, erodes,
 * normalises to 0..1 and scales by height. It then writes every cell to all four channels of a new
 * texture; the fault and diamond-square builders also apply a prominence curve. Setting seed makes
 * a build repeat for the same settings.
 */
using UnityEngine;

public class HeightMap : MonoBehaviour {

	public delegate void OnHeightMapUpdated();
	public event OnHeightMapUpdated HeightMapUpdated;
	
	public Texture2D heightMap;
	
	public bool generateOnAwake;
	public bool randomizeSeedOnAwake;
	public int seed;
	public int mapWidth = 256;
	public int iterations;
	public float height = 0.7f;
	public float prominence;
	public float erosion;
	public float smoothing;
	
	private void Awake () {
		if (randomizeSeedOnAwake) {
			// The cast keeps only the low 32 bits of the tick count, which may come out negative;
			// any int is accepted as a seed.
			seed = (int) System.DateTime.Now.Ticks;
		}
		
		if (generateOnAwake) {
			GenerateHeightMap();
		}
	}
	
	public void GenerateHeightMap () {
		DiamondSquareMap();
		
		if(HeightMapUpdated!=null) {
			HeightMapUpdated();
		}
	}
	
	private void OnApplicationQuit() {
		Resources.UnloadUnusedAssets();
	}

	private void FaultMap () {
		float sTime = Time.realtimeSinceStartup;
		
		// Seeding the shared Random makes the fault lines repeat for a given seed, width and
		// iteration count.
		Random.seed = seed;
		
		float[,] fMap = new float[mapWidth,mapWidth];
		float delta = 1.25f;
		
		for (int x = 0; x < mapWidth; x++) {
			for (int z = 0; z < mapWidth; z++) {
				fMap[x, z] = 10;
			}
		}
		
		for (int q = 0; q < iterations; q++) {
			// Endpoints fall in 0..mapWidth inclusive, since the int overload excludes its upper
			// bound. The cross-product sign puts each cell on one side of the line through them,
			// and cells on the line count as the lower side. If both endpoints coincide, every
			// cell is lowered.
			int x1 = Random.Range (0, mapWidth + 1);
			int x2 = Random.Range (0, mapWidth + 1);
			
			int z1 = Random.Range (0, mapWidth + 1);
			int z2 = Random.Range (0, mapWidth + 1);
			
			for (int x = 0; x < mapWidth; x++) {
				for (int z = 0; z < mapWidth; z++) {
					if ((x2 - x1) * (z - z1) - (z2 - z1) * (x - x1) > 0) {
						fMap[x, z] += delta;
					} else {
						fMap[x, z] += -delta;
					}
				}
			}
			
			// delta is updated after use, so the first two cuts both use 1.25: with 4 iterations
			// the steps are 1.25, 1.25, 1.0 and 0.75, and 0.25 is never reached.
			delta = Mathf.Lerp(1.25f, 0.25f, q / (float)iterations);
		}
		
		float smoothingDegree = 0.75f;
		
		// Each pass runs four sweeps, both ways along x and then z, setting each cell to 0.25 of
		// its already-updated neighbour plus 0.75 of itself; sweeping both ways keeps the blur
		// from leaning to one side. smoothing 0.5 gives 10 passes.
		for (int i = 0; i < smoothing * 20; i++) {
			for (int x = 1; x < mapWidth; x++) {
				for (int z = 0; z < mapWidth; z++) {
					fMap[x, z] = fMap[x-1, z]*(1-smoothingDegree) + fMap[x, z]*smoothingDegree;
				}
			}
			
			for (int x = mapWidth-2; x > -1; x--) {
				for (int z =0; z < mapWidth; z++) {
					fMap[x, z] = fMap[x+1, z] * (1-smoothingDegree) + fMap[x, z]*smoothingDegree;
				}
			}
			
			for (int x = 0; x < mapWidth; x++) {
				for (int z = 1; z < mapWidth; z++) {
					fMap[x, z] = fMap[x, z-1]*(1-smoothingDegree) + fMap[x, z]*smoothingDegree;
				}
			}
			
			for (int x = 0; x < mapWidth; x++) {
				for (int z = mapWidth-2; z > -1; z--) {
					fMap[x, z] = fMap[x, z+1]*(1-smoothingDegree) + fMap[x, z] * smoothingDegree;
				}
			}
		}
		
		// Slope threshold in raw, unnormalised height units: 16/257 is about 0.0623.
		float maxErosion = 16.0f/mapWidth;
		
		for (int i = 0; i < erosion * 5; i++) {
			for (int x = 0; x < mapWidth; x++) {
				for (int z = 0; z < mapWidth; z++) {
					float erode = 0.0f;
					
					float heightdif;
					
					int fFlowX = 0;
					int fFlowZ = 0;
					
					// Scan the 3x3 neighbourhood, clamped at the map edges, for the neighbour with
					// the largest height difference either way; the cell itself differs by 0 and
					// is never chosen.
					for (int x1 = x - 1; x1 < x + 2 && x1 < mapWidth; x1++) {
						if (x1 < 0) {
							x1 = 0;
						}
						for (int z1 = z - 1; z1 < z + 2 && z1 < mapWidth; z1++) {
							if (z1 < 0) {
								z1 = 0;
							}
							
							heightdif = fMap[x1, z1] - fMap[x, z];
							
							if (Mathf.Abs(heightdif) > Mathf.Abs(erode)) {
								erode = heightdif;
								
								fFlowX = x1;
								fFlowZ = z1;
							}
						}
					}
					
					// Material moves only where the steepest drop is beyond the threshold. Half of
					// (drop minus threshold) slides from the higher of the cell and that neighbour
					// to the lower.
					if (Mathf.Abs(erode) > maxErosion) {
						erode = (erode - maxErosion * Mathf.Sign(erode)) * 0.5f;
						fMap[x, z] += erode;
						fMap[fFlowX, fFlowZ] -= erode;
					}
				}
			}
		}
		
		float minHeight = float.MaxValue;
		float maxHeight = float.MinValue;
		
		for (int x = 0; x < mapWidth; x++) {
			for (int z = 0; z < mapWidth; z++) {
				
				if (fMap[x, z] > maxHeight) {
					maxHeight = fMap[x, z];
				}
				
				if (fMap[x, z] < minHeight) {
					minHeight = fMap[x, z];
				}
			}
		}
		
		heightMap = new Texture2D(mapWidth, mapWidth);
		
		float dif = maxHeight - minHeight;
		
		for (int x = 0; x < mapWidth; x++) {
			for (int z = 0; z < mapWidth; z++) {
				fMap[x, z] = (fMap[x, z] - minHeight) / dif;
				// The exponent is 1 + prominence/h. Low cells are pushed down hard and cells near
				// 1 barely change, which sharpens peaks. This runs after normalising to 0..1. The
				// lowest cell stays 0, since prominence/0 would make its exponent NaN or infinite.
				fMap[x, z] = fMap[x, z] > 0f ? Mathf.Pow((fMap[x, z]),1+prominence/fMap[x, z]) : 0f;
				fMap[x, z] *= height;
				heightMap.SetPixel(x, z, new Color(fMap[x, z], fMap[x, z], fMap[x, z], fMap[x, z]));
			}
		}
		
		heightMap.wrapMode = TextureWrapMode.Clamp;
		heightMap.Apply();
		
		Debug.Log("Height map generation took " + (Time.realtimeSinceStartup-sTime) + "seconds");
	}
	
	private void CircleMap () {
		float sTime = Time.realtimeSinceStartup;
		Random.seed = seed;
		
		float[,] cMap = new float[mapWidth,mapWidth];
		
		int cRadius = mapWidth/5;
		
		float dist;
		float cHeight = 10;
		
		int x, y;
		Vector2 cVect = Vector2.zero;
		Vector2 cVectOrigin = new Vector2(mapWidth/2f, mapWidth/2f);
		
		for( int quantity = 0; quantity < iterations; quantity++ ) {
			x = Random.Range(0, mapWidth);
			y = Random.Range(0, mapWidth);
			cVect.x = x;
			cVect.y = y;
			
			// Bumps centred within mapWidth/15 of the middle, about 17 cells for width 256, are
			// skipped so none peaks there.
			if( Vector2.Distance(cVect, cVectOrigin) < mapWidth/15f )
				continue;
			
			for( int k = x-cRadius; k < x+cRadius; k++) {
				if(k>=0 && k < mapWidth) {
					for( int j = y-cRadius; j<y+cRadius; j++) {
						if(j>=0 && j < mapWidth) {
							dist = Vector2.Distance(cVect, new Vector2(k, j));
							
							// Each bump is a raised cosine, cHeight at its centre falling to 0 at
							// cRadius/2: width 256 gives cRadius 51, so bumps are 10 high and
							// about 25 cells in radius.
							float z = (dist*2)/cRadius;
							if(z<=1) {
								cMap[k, j] += cHeight/2+Mathf.Cos(z*Mathf.PI)*cHeight/2;
							}
							
						}
					}
				}
			}
			
		}
		
		
		float smoothingDegree = 0.75f;
		
		for (int i = 0; i < smoothing * 20; i++) {
			for (int x2 = 1; x2 < mapWidth; x2++) {
				for (int z = 0; z < mapWidth; z++) {
					cMap[x2, z] = cMap[x2-1, z]*(1-smoothingDegree) + cMap[x2, z]*smoothingDegree;
				}
			}
			
			for (int x2 = mapWidth-2; x2 > -1; x2--) {
				for (int z =0; z < mapWidth; z++) {
					cMap[x2, z] = cMap[x2+1, z] * (1-smoothingDegree) + cMap[x2, z]*smoothingDegree;
				}
			}
			
			for (int x2 = 0; x2 < mapWidth; x2++) {
				for (int z = 1; z < mapWidth; z++) {
					cMap[x2, z] = cMap[x2, z-1]*(1-smoothingDegree) + cMap[x2, z]*smoothingDegree;
				}
			}
			
			for (int x2 = 0; x2 < mapWidth; x2++) {
				for (int z = mapWidth-2; z > -1; z--) {
					cMap[x2, z] = cMap[x2, z+1]*(1-smoothingDegree) + cMap[x2, z] * smoothingDegree;
				}
			}
		}
		
		float maxErosion = 16.0f/mapWidth;
		
		for (int i = 0; i < erosion * 5; i++) {
			for (int x2 = 0; x2 < mapWidth; x2++) {
				for (int z = 0; z < mapWidth; z++) {
					float erode = 0.0f;
					
					float heightdif;
					
					int fFlowX = 0;
					int fFlowZ = 0;
					
					for (int x1 = x2 - 1; x1 < x2 + 2 && x1 < mapWidth; x1++) {
						if (x1 < 0) {
							x1 = 0;
						}
						for (int z1 = z - 1; z1 < z + 2 && z1 < mapWidth; z1++) {
							if (z1 < 0) {
								z1 = 0;
							}
							
							heightdif = cMap[x1, z1] - cMap[x2, z];
							
							if (Mathf.Abs(heightdif) > Mathf.Abs(erode)) {
								erode = heightdif;
								
								fFlowX = x1;
								fFlowZ = z1;
							}
						}
					}
					
					if (Mathf.Abs(erode) > maxErosion) {
						erode = (erode - maxErosion * Mathf.Sign(erode)) * 0.5f;
						cMap[x2, z] += erode;
						cMap[fFlowX, fFlowZ] -= erode;
					}
				}
			}
		}
		
		float minHeight = float.MaxValue;
		float maxHeight = float.MinValue;
		
		for (int x2 = 0; x2 < mapWidth; x2++) {
			for (int z = 0; z < mapWidth; z++) {
				
				if (cMap[x2, z] > maxHeight) {
					maxHeight = cMap[x2, z];
				}
				
				if (cMap[x2, z] < minHeight) {
					minHeight = cMap[x2, z];
				}
			}
		}
		
		heightMap = new Texture2D(mapWidth,mapWidth);
		
		float dif = maxHeight - minHeight;
		
		for (int x2 = 0; x2 < mapWidth; x2++) {
			for (int z = 0; z < mapWidth; z++) {
				cMap[x2, z] = (cMap[x2, z] - minHeight) / dif;
				cMap[x2, z] *= height;
				heightMap.SetPixel(x2, z, new Color(cMap[x2, z], cMap[x2, z], cMap[x2, z], cMap[x2, z]));
			}
		}
		
		
		
		heightMap.wrapMode = TextureWrapMode.Clamp;
		heightMap.Apply();
		
		Debug.Log("Height map generation took " + (Time.realtimeSinceStartup-sTime) + "seconds");
	}
	
	private void DiamondSquareMap() {
		float sTime = Time.realtimeSinceStartup;
		
		Random.seed = seed;
		
		// Rounds the width to a power of two plus one so squares halve evenly down to single
		// cells: 256 becomes 257, and 257 stays 257, so repeated builds keep the size. The field
		// itself is overwritten.
		mapWidth = Mathf.NextPowerOfTwo(mapWidth-2) + 1;
		
		float[,] map = new float[mapWidth,mapWidth];
		
        // The centre starts at -1, while the four outer corners are never written and stay 0, so
        // the first averages pull the middle of the map down.
        map[mapWidth / 2,mapWidth / 2] = -1.0f;

        // A quarter of the width, 64 for 257; each call below handles one 129-cell quadrant
        // centred at 64 or 192 on each axis.
        int halfWidth = mapWidth / 4;
        float roughness = 1.0f;

        DiamondSquareStep(map, halfWidth * 3, halfWidth, halfWidth, roughness);
        DiamondSquareStep(map, halfWidth, halfWidth, halfWidth, roughness);
        DiamondSquareStep(map, halfWidth, halfWidth * 3, halfWidth, roughness);
        DiamondSquareStep(map, halfWidth * 3, halfWidth * 3, halfWidth, roughness);
		
		
		float smoothingDegree = 0.75f;
		
		for (int i = 0; i < smoothing * 20; i++) {
			for (int x = 1; x < mapWidth; x++) {
				for (int z = 0; z < mapWidth; z++) {
					map[x, z] = map[x-1, z] * (1-smoothingDegree) + map[x, z] * smoothingDegree;
				}
			}
			
			for (int x = mapWidth-2; x > -1; x--) {
				for (int z =0; z < mapWidth; z++) {
					map[x, z] = map[x+1, z] * (1-smoothingDegree) + map[x, z] * smoothingDegree;
				}
			}
			
			for (int x = 0; x < mapWidth; x++) {
				for (int z = 1; z < mapWidth; z++) {
					map[x, z] = map[x, z-1] * (1-smoothingDegree) + map[x, z] * smoothingDegree;
				}
			}
			
			for (int x = 0; x < mapWidth; x++) {
				for (int z = mapWidth-2; z > -1; z--) {
					map[x, z] = map[x, z+1] * (1-smoothingDegree) + map[x, z] * smoothingDegree;
				}
			}
		}
		
		// The min and max are taken before erosion; erosion only evens out pairs of cells, so the
		// eroded values stay within them.
		float minHeight = float.MaxValue;
		float maxHeight = float.MinValue;
		
		for (int x = 0; x < mapWidth; x++) {
			for (int z = 0; z < mapWidth; z++) {
				
				if (map[x, z] > maxHeight) {
					maxHeight = map[x, z];
				}
				
				if (map[x, z] < minHeight) {
					minHeight = map[x, z];
				}
			}
		}
		
		float maxErosion = 16.0f/mapWidth;
		
		// erosion 1 gives 5 passes; cells change in place, so cells later in the scan see heights
		// already moved earlier in the same pass.
		for (int i = 0; i < erosion*5; i++) {
			for (int x = 0; x < mapWidth; x++) {
				for (int z = 0; z < mapWidth; z++) {
					float erode = 0.0f;
					
					float heightdif;
					
					int fFlowX = 0;
					int fFlowZ = 0;
					
					for (int x1 = x - 1; x1 < x + 2 && x1 < mapWidth; x1++) {
						if (x1 < 0) {
							x1 = 0;
						}
						for (int z1 = z - 1; z1 < z + 2 && z1 < mapWidth; z1++) {
							if (z1 < 0) {
								z1 = 0;
							}
							
							heightdif = map[x1, z1] - map[x, z];
							
							if (Mathf.Abs(heightdif) > Mathf.Abs(erode)) {
								erode = heightdif;
								
								fFlowX = x1;
								fFlowZ = z1;
							}
						}
					}
					
					// Example with threshold 0.0625 and a neighbour 1.0 higher: erode becomes (1 -
					// 0.0625) × 0.5 = 0.46875. The cell rises and the neighbour falls by that
					// much, leaving them exactly 0.0625 apart.
					if (Mathf.Abs(erode) > maxErosion) {
						erode = (erode - maxErosion * Mathf.Sign(erode))*0.5f;
						map[x, z] += erode;
						map[fFlowX, fFlowZ] -= erode;
					}
				}
			}
		}
		
		heightMap = new Texture2D(mapWidth,mapWidth);
		
		float dif = maxHeight - minHeight;
		
		for (int x = 0; x < mapWidth; x++) {
			for (int z = 0; z < mapWidth; z++) {
				map[x, z] = (map[x, z] - minHeight) / dif;
				// With prominence 0.1: h = 0.1 gives 0.1^2 = 0.01, h = 0.5 gives 0.5^1.2 ≈ 0.435,
				// and h = 1 stays 1.
				map[x, z] = map[x, z] > 0f ? Mathf.Pow(map[x, z], 1 + prominence/map[x, z]) : 0f;
				// height sets the top value: the default 0.7 makes pixel values run 0..0.7.
				map[x, z] *= height;
				heightMap.SetPixel(x, z, new Color(map[x, z], map[x, z], map[x, z], map[x, z]));
			}
		}
		
		heightMap.wrapMode = TextureWrapMode.Clamp;
		heightMap.Apply();
		
		Debug.Log("Diamond square terrain generation took " + (Time.realtimeSinceStartup-sTime) + " seconds.");
	}

    /// <summary>
    /// Sets the centre of the square around (centerX, centerY) from its four corners, then each
    /// edge midpoint from that edge's two ends, each plus noise in ±roughness. It then recurses
    /// into the four quarter squares.
    /// </summary>
    private void DiamondSquareStep(float[,] map, int centerX, int centerY, int halfWidth, float roughness) {
        int xLeft = centerX - halfWidth;
        int xRight = centerX + halfWidth;
        int zUp = centerY - halfWidth;
        int zDown = centerY + halfWidth;
		
		// A cell still exactly 0 counts as unfilled and takes the new estimate. A cell already
		// set, such as the -1 centre or an edge midpoint shared with a square handled earlier, is
		// averaged with it instead.
		if(map[centerX, centerY] == 0f)
        	map[centerX, centerY] += (map[xLeft, zUp] + map[xLeft, zDown] + map[xRight, zUp] + map[xRight, zDown]) / 4f + Random.Range(-roughness, roughness);
		else
			map[centerX, centerY] = (map[centerX, centerY] + (map[xLeft, zUp] + map[xLeft, zDown] + map[xRight, zUp] + map[xRight, zDown]) / 4f + Random.Range(-roughness, roughness)) * 0.5f;
		
		if(map[xLeft, centerY] == 0f)
			map[xLeft, centerY] = (map[xLeft, zDown] + map[xLeft, zUp])*0.5f + Random.Range(-roughness, roughness);
		else
			map[xLeft, centerY] = (map[xLeft, centerY]  + (map[xLeft, zDown] + map[xLeft, zUp])*0.5f + Random.Range(-roughness, roughness)) * 0.5f;
		
		if(map[xRight, centerY] == 0f)
			map[xRight, centerY] = (map[xRight, zDown] + map[xRight, zUp])*0.5f + Random.Range(-roughness, roughness);
		else
			map[xRight, centerY] = (map[xRight, centerY]  + (map[xRight, zDown] + map[xRight, zUp])*0.5f + Random.Range(-roughness, roughness)) * 0.5f;
		
		if(map[centerX, zDown] == 0f)
			map[centerX, zDown] = (map[xLeft, zDown] + map[xRight, zDown])*0.5f + Random.Range(-roughness, roughness);
		else
			map[centerX, zDown] = (map[centerX, zDown]  + (map[xLeft, zDown] + map[xRight, zDown])*0.5f + Random.Range(-roughness, roughness)) * 0.5f;
		
		if(map[centerX, zUp] == 0f)
			map[centerX, zUp] = (map[xLeft, zUp] + map[xRight, zUp])*0.5f + Random.Range(-roughness, roughness);
		else
			map[centerX, zUp] = (map[centerX, zUp]  + (map[xLeft, zUp] + map[xRight, zUp])*0.5f + Random.Range(-roughness, roughness)) * 0.5f;

        // Each level halves the square and keeps 90% of the noise: for 257 the levels are 64, 32,
        // 16, 8, 4, 2 and 1, the last with roughness 0.9^6 ≈ 0.53. Recursion stops once halfWidth
        // reaches 0.
        halfWidth /= 2;
        roughness *= 0.9f;

        if (halfWidth >= 1) {
            DiamondSquareStep(map, centerX - halfWidth, centerY - halfWidth, halfWidth, roughness);
            DiamondSquareStep(map, centerX + halfWidth, centerY + halfWidth, halfWidth, roughness);
            DiamondSquareStep(map, centerX - halfWidth, centerY + halfWidth, halfWidth, roughness);
            DiamondSquareStep(map, centerX + halfWidth, centerY - halfWidth, halfWidth, roughness);
        }
    }
}
