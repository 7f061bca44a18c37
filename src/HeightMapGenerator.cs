using UnityEngine;

/// <summary>
/// Builds a square height map by random faulting, smoothing, normalizing and thermal erosion, then
/// writes it into a texture.
/// </summary>
public static class HeightMapGenerator {
	
	/// <summary>
	/// If heightMap is null or a different width, a new texture is made locally and the caller's
	/// reference is not updated.
	/// </summary>
	public static void FaultMap (Texture2D heightMap, int seed, int iterations, int mapWidth, float height, float prominence, int erosion, int smoothing) {
		float startSeconds = Time.realtimeSinceStartup;
		
		// Seeding first makes the same seed and settings give the same map.
		Random.seed = seed;
		float[,] map = new float[mapWidth, mapWidth];
		float displacement = 1.25f;
		
		// Initialize Map
		for (int x = 0; x < mapWidth; x++) {
			for (int y = 0;y < mapWidth; y++) {
				map[x,y] = 10;
			}
		}
		
		// Fault Algorithm
		// Generate faults through the heightmap that displace it.
		for (int e = 0; e < iterations; e++) {
			
			// Make a line that crosses through to make faults
			int x1 = Random.Range (0, mapWidth + 1);
			int y1 = Random.Range (0, mapWidth + 1);
			int x2 = Random.Range (0, mapWidth + 1);
			int y2 = Random.Range (0, mapWidth + 1);
			
			// Displace all points on one side of the line
			for (int x = 0; x < mapWidth; x++) {
				for (int y = 0; y < mapWidth; y++) {
					// Sign of this cross-product-style test picks the side of the line; points
					// exactly on the line count as the lowered side.
					if ((y1 - x1)*(y-x2) - (y2-x2)*(x-x1) > 0) {
						map [x,y] += displacement;
					} else {
						map [x,y] -= displacement;
					}
				}
			}
			
			// Gradually decrease the strength of faulting
			displacement = Mathf.Lerp (1.25f, 0.25f, (float)e / iterations);
		}
		
		// Smooth Map
		// Smooths out rough pixel transitions, gives natural land.
		float smoothFactor = 0.75f;
		// Each pass blends every cell 25% with its neighbour, sweeping in four directions so no
		// single direction biases the result.
		for (int s = 0; s < smoothing; s++) {
			// Up
			for (int x = 1; x < mapWidth; x++) {
				for (int y = 0; y < mapWidth; y++) {
					map [x,y] = (map[x-1,y] * (1 - smoothFactor) + map [x,y] * smoothFactor);
				}
			}
			
			// Down
			for (int x = mapWidth - 2; x > -1; x--) {
				for (int y = 0; y < mapWidth; y++) {
					map [x,y] = (map[x+1,y] * (1 - smoothFactor) + map [x,y] * smoothFactor);
				}
			}
			
			//Left
			for (int x = 0; x < mapWidth; x++) {
				for (int y = 1; y < mapWidth; y++) {
					map [x,y] = (map[x,y-1] * (1 - smoothFactor) + map [x,y] * smoothFactor);
				}
			}
			
			//Right
			for (int x = 0; x < mapWidth; x++) {
				for (int y = mapWidth - 2; y > -1; y--) {
					map [x,y] = (map[x,y+1] * (1 - smoothFactor) + map [x,y] * smoothFactor);
				}
			}
		}
		
		// Normalize Map
		// Search for the max and min values, then normalize all points against the values.
		float minVal = float.MaxValue;
		float maxVal = float.MinValue;
		for (int x = 0; x < mapWidth; x++) {
			for (int y = 0; y < mapWidth; y++) {
				if (map [x,y] > maxVal) {
					maxVal = map[x,y];
				}
				if (map [x,y] < minVal) {
					minVal = map[x,y];
				}
			}
		}
		// A perfectly flat map gives a range of zero and makes every value NaN.
		float range = maxVal - minVal;
		for (int x = 0; x < mapWidth; x++) {
			for (int y = 0; y < mapWidth; y++) {
				map [x,y] = (map [x,y] - minVal) / range;
				// Raising to a power above 1 pushes low values down and keeps peaks; e.g. 0.5 with
				// prominence 0.5 becomes 0.5^2 = 0.25. The lowest value stays 0, since prominence/0
				// would make its exponent NaN or infinite.
				map [x,y] = map [x,y] > 0f ? Mathf.Pow (map [x,y], 1 + (prominence/map[x,y])) : 0f;
				map [x,y] *= height;
			}
		}
		
		// Simulate Thermal Erosion on the map
		float talusAngle = 12f/mapWidth;
		for (int i = 0; i < erosion; i++) {
			for (int x = 0; x < mapWidth; x++) {
				for (int y = 0; y < mapWidth; y++) {
					float maxDiff = 0;
					int maxX = 0;
					int maxY = 0;
					
					// Clamping rx and ry to 0 repeats the edge row instead of reading outside the
					// array.
					for (int rx = x - 1; rx < x + 2 && rx < mapWidth; rx++) {
						if (rx < 0)
							rx = 0;
						for (int ry = y - 1; ry < y + 2 && ry < mapWidth; ry++) {
							if (ry < 0)
								ry = 0;
							float diff = map [rx,ry] - map [x,y];
							if (Mathf.Abs (diff) > Mathf.Abs (maxDiff)) {
								maxDiff = diff;
								maxX = rx;
								maxY = ry;
							}
						}
					}
					
					// Material only moves when the steepest neighbour difference is beyond the
					// talus threshold, half the excess sliding from the higher cell to the lower.
					if (Mathf.Abs (maxDiff) > talusAngle) {
						maxDiff = (maxDiff - ((talusAngle * Mathf.Sign (maxDiff)))) * .5f;
						map [x,y] += maxDiff;
						map [maxX,maxY] -= maxDiff;
					}
				}
			}
		}
		
		// Apply the HeightMap
		if (heightMap == null || heightMap.width != mapWidth) {
			heightMap = new Texture2D(mapWidth, mapWidth);
		}
		for (int x = 0; x < mapWidth; x++) {
			for (int y = 0; y < mapWidth; y++) {
				heightMap.SetPixel (x, y, new Color (map[x,y], map[x,y], map[x,y], map [x,y]));
			}
		}
		
		// Clamp stops edge pixels from sampling the opposite side.
		heightMap.wrapMode = TextureWrapMode.Clamp;
		heightMap.Apply ();
		
		// Calculate and show how long it took
		float totalSeconds = Time.realtimeSinceStartup - startSeconds;
		Debug.Log ("Height map generation took " + totalSeconds + "seconds");
	}
}
