using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne {
	internal class TileMap2D {
		/// <summary>
		/// Pixel size of one tile inside the tileset textures. DrawTileAx sets it back to
		/// shadowMapTileS on every call, so any other value assigned from outside lasts only until
		/// the next autotile is drawn.
		/// </summary>
		public static int tileSize_source = 32;
		/// <summary>
		/// Pixel size of one tile on screen and inside the maxitile render targets; all destination
		/// rectangles and the maxitile grid arithmetic step by this value.
		/// </summary>
		public static int tileSize_destination = 32;
		/// <summary>
		/// Edge length, in tiles, of each maxitile render target: with 32-pixel tiles one maxitile
		/// covers 128x128 pixels of the map.
		/// </summary>
		public static int sizeInTiles = 4;
		private const float scale = 1f;
		/// <summary>
		/// Beyond shadows, this value is also the grid step used to place characters and light
		/// sources in pixels.
		/// </summary>
		private const int shadowMapTileS = 32; //The tileset must be 32x32
        
        //The indexes of the first and last tile of each tileset
		private const int firstTileB = 1;
		/// <summary>
		/// Each upper bound is exclusive, which is why it equals the next range's first id; the B
		/// to E ranges are 256 ids wide, matching the mapValue / 256 tileset pick in DrawTileBCDE.
		/// </summary>
		private const int lastTileB = 256;
		private const int firstTileC = 256;
		private const int lastTileC = 512;
		private const int firstTileD = 512;
		private const int lastTileD = 768;
		private const int firstTileE = 768;
		private const int lastTileE = 1024;
		/// <summary>
		/// A5 holds 128 plain tiles, drawn whole with the same 8-column layout as the B to E
		/// sheets.
		/// </summary>
		private const int firstTileA5 = 1536;
		private const int lastTileA5 = 1664;

		/// <summary>
		/// A1 to A4 are autotile ranges in blocks of 48 ids, one block per autotile kind: index /
		/// 48 picks the kind and index % 48 the variant. A1 spans 16 kinds and A2, A3 and A4 span
		/// 32 each; DrawTileAx and isTileA4 also accept ids at or past lastTileA4.
		/// </summary>
		private const int firstTileA1 = 2048;
		private const int lastTileA1 = 2816;
		private const int firstTileA2 = 2816;
		private const int lastTileA2 = 4352;
		private const int firstTileA3 = 4352;
		private const int lastTileA3 = 5888;
		private const int firstTileA4 = 5888;
		private const int lastTileA4 = 7424;

        /// <summary>
        /// Tileset textures indexed by Libraries enum values; SetBitmap fills the slots, and the
        /// array is static, so all map instances draw from the same sheets.
        /// </summary>
        public static Texture2D[] bitmaps = new Texture2D[9];

        //Some rectangle constant
		private const int miniRectangleSize = 16;
        /// <summary>
        /// One row per autotile variant for table tiles. Each entry v is a 1-based piece number in
        /// a grid four pieces wide: the piece sits at column (v - 1) % 4 and row (v - 1) / 4, in
        /// 16-pixel steps from the block origin. Example: 19 gives column 2, row 4, an offset of
        /// (32, 64). The first four entries fill the top-left, top-right, bottom-left and
        /// bottom-right quarters of the tile; rows with six entries add two pieces drawn below the
        /// tile.
        /// </summary>
        private static short[][] rectanglesTable =
			{
			    new short[]{19, 18, 15, 14},
			    new short[]{3, 18, 15, 14},
			    new short[]{19, 4, 15, 14},
			    new short[]{3, 4, 15, 14},
			    new short[]{19, 18, 15, 8},
			    new short[]{3, 18, 15, 8},
			    new short[]{19, 4, 15, 8},
			    new short[]{3, 4, 15, 8},
                new short[]{19, 18, 7, 14},
                new short[]{3, 18, 7, 14},
                new short[]{14, 4, 7, 14},
                new short[]{1, 2, 13, 14},
				new short[]{19, 18, 7, 8},
                new short[]{3, 18, 7, 8},
                new short[]{19, 4, 7, 8},
                new short[]{3, 4, 7, 8},
                new short[]{17, 18, 13, 14},
                new short[]{17, 4, 13, 14},
                new short[]{17, 15, 13, 8},
                new short[]{17, 4, 13, 8},
                new short[]{11, 10, 15, 14},
                new short[]{11, 10, 15, 8},
                new short[]{11, 10, 7, 14},
                new short[]{11, 10, 7, 8},
                new short[]{19, 20, 15, 16},
                new short[]{19, 12, 7, 16},
                new short[]{3, 12, 15, 16},
                new short[]{3, 20, 7, 16},
                new short[]{19, 18, 15, 14, 23, 22},
                new short[]{3, 18, 15, 14, 23, 22},
                new short[]{19, 4, 15, 14, 23, 22},
                new short[]{3, 4, 15, 14, 23, 22},
                new short[]{17, 20, 13, 16},
                new short[]{11, 10, 15, 14, 23, 22},
                new short[]{9, 10, 13, 14},
                new short[]{9, 10, 13, 14, 17, 8},
                new short[]{11, 12, 15, 16},
                new short[]{11, 12, 15, 16, 7, 20},
                new short[]{19, 20, 15, 16, 23, 24},
                new short[]{3, 20, 15, 16, 23, 24},
                new short[]{17, 18, 13, 14, 21, 22},
                new short[]{17, 4, 13, 14, 21, 22},
                new short[]{9, 12, 13, 16},
                new short[]{9, 10, 13, 14, 21, 22},
                new short[]{17, 20, 13, 16, 21, 24},
                new short[]{11, 12, 15, 16, 23, 24},
                new short[]{9, 12, 13, 16, 21, 24}

            };

        /// <summary>
        /// Variant rows for autotile blocks two tiles tall (|tileType| 2); 16 rows, so variants
        /// from 16 upward make drawVariantX return without drawing.
        /// </summary>
        private static short[][] rectangles22 = new short[][]{
			new short[] {11, 10, 7, 6},
			new short[] {9, 10, 5, 6},
			new short[] {3, 2, 7, 6},
			new short[] {1, 2, 5, 6},
			new short[] {11, 12, 7, 8},
			new short[] {9, 12, 5, 8},
			new short[] {3, 4, 7, 8},
			new short[] {1, 4, 5, 8},
			new short[] {11, 10, 15, 14},
			new short[] {9, 10, 13, 14},
			new short[] {3, 2, 15, 14},
			new short[] {1, 2, 13, 14},
			new short[] {11, 12, 15, 16},
			new short[] {9, 12, 13, 16},
			new short[] {3, 4, 15, 16},
			new short[] {1, 4, 13, 16}};
		/// <summary>
		/// Variant rows for |tileType| 1; with four rows, drawVariantX draws nothing for a variant
		/// of 4 or more.
		/// </summary>
		private static short[][] rectangles12 = new short[][]{
			                                             new short[] {3, 2, 7, 6},
			                                             new short[] {1, 2, 5, 6},
			                                             new short[] {3, 4, 7, 8},
			                                             new short[] {1, 4, 5, 8}};
		/// <summary>
		/// Variant rows for |tileType| 3 blocks, three tiles tall; its 47 rows cover variants 0 to
		/// 46, and variant 47 makes drawVariantX return without drawing.
		/// </summary>
		private static short[][] rectangles32 = new short[][]{
			                                             new short[] {19, 18, 15, 14},
			                                             new short[] {3, 18, 15, 14},
			                                             new short[] {19, 4, 15, 14},
			                                             new short[] {3, 4, 15, 14},
			                                             new short[] {19, 18, 15, 8},
			                                             new short[] {3, 18, 15, 8},
			                                             new short[] {19, 4, 15, 8},
			                                             new short[] {3, 4, 15, 8},
			                                             new short[] {19, 18, 7, 14},
			                                             new short[] {3, 18, 7, 14},
			                                             new short[] {14, 4, 7, 14},
			                                             new short[] {3, 4, 7, 14},
			                                             new short[] {19, 18, 7, 8},
			                                             new short[] {3, 18, 7, 8},
			                                             new short[] {19, 4, 7, 8},
			                                             new short[] {3, 4, 7, 8},
			                                             new short[] {17, 18, 13, 14},
			                                             new short[] {17, 4, 13, 14},
			                                             new short[] {17, 18, 13, 8},
			                                             new short[] {17, 4, 13, 8},
			                                             new short[] {11, 10, 15, 14},
			                                             new short[] {11, 10, 15, 8},
			                                             new short[] {11, 10, 7, 14},
			                                             new short[] {11, 10, 7, 8},
			                                             new short[] {19, 20, 15, 16},
			                                             new short[] {19, 20, 7, 16},
			                                             new short[] {3, 20, 15, 16},
			                                             new short[] {3, 20, 7, 16},
			                                             new short[] {19, 18, 23, 22},
			                                             new short[] {3, 18, 23, 22},
			                                             new short[] {19, 4, 23, 22},
			                                             new short[] {3, 4, 23, 22},
			                                             new short[] {17, 20, 13, 16},
			                                             new short[] {11, 10, 23, 22},
			                                             new short[] {9, 10, 13, 14},
			                                             new short[] {9, 10, 13, 8},
			                                             new short[] {11, 12, 15, 16},
			                                             new short[] {11, 12, 7, 16},
			                                             new short[] {19, 20, 23, 24},
			                                             new short[] {3, 20, 23, 24},
			                                             new short[] {17, 18, 21, 22},
			                                             new short[] {17, 4, 21, 22},
			                                             new short[] {9, 12, 13, 16},
			                                             new short[] {9, 10, 21, 22},
			                                             new short[] {17, 20, 21, 24},
			                                             new short[] {11, 12, 23, 24},
			                                             new short[] {1, 2, 5, 6}};
		/// <summary>
		/// Each array holds {lower bound, upper bound, depth}: FillWithTiles keeps a tile only when
		/// lower &lt; depth &lt;= upper, and index 2 is the depth at which the finished maxitile is
		/// drawn.
		/// </summary>
		private float[] completeLayerBounds = {0, 1, .2f};
		/// <summary>
		/// Below-character band. getLayer values divided by 200 land here for layers 0 and 1 and
		/// most of layer 2: 2, 12, 20, 30 and 40 give 0.01, 0.06, 0.1, 0.15 and 0.2, all at or
		/// below 0.325.
		/// </summary>
		private float[] lowestLayerBounds = {0, .325f, .2f};
		/// <summary>
		/// Above-character band; of the getLayer results, only 160 (0.8, layer 2 with passage bit
		/// 16) falls in (0.325, 1].
		/// </summary>
		private float[] highestLayerBounds = {.325f, 1, .8f};
		/// <summary>
		/// Scratch source for one 16-pixel autotile piece; drawVariantX moves it for every piece
		/// and shrinks its height by 4 only for the duration of each extra piece's draw.
		/// </summary>
		private static Rectangle miniRectangleSource = new Rectangle(0, 0, miniRectangleSize, miniRectangleSize);

		/// <summary>
		/// Static scratch state shared by the autotile helpers; drawVariantX overwrites these on
		/// every call instead of allocating new rectangles.
		/// </summary>
		private static Rectangle variantDestination = new Rectangle(0, 0, 0, 0);
		private static Point animatedDelta = new Point();

		private static short[] rectanglesToDraw = null;

		//Shadows
		private Rectangle shadow_source = new Rectangle(shadowMapTileS, 96, shadowMapTileS, shadowMapTileS);

		/// <summary>
		/// Chosen in pre_draw each frame; DrawTiles switches on it.
		/// </summary>
		internal enum DrawMode {
			/// <summary>
			/// Everything below characters is in one pre-rendered target, with above-character
			/// maxitiles drawn over it.
			/// </summary>
			preRenderedFull,
			/// <summary>
			/// The map is drawn from the scrolling grid of maxitiles, both layers.
			/// </summary>
			maxiTiles,
			/// <summary>
			/// No render targets: DrawWithoutRTs draws every visible tile and character each frame.
			/// </summary>
			noFramebuffers
		}

		/// <summary>
		/// Character sprites drawn along with the tiles; Dispose disposes each one.
		/// </summary>
		internal List<Sprite_Character> fixed_chars;
		/// <summary>
		/// Maxitile-grid coordinates of the top-left cached maxitile; -1 tells pre_draw that the
		/// cache has not been built yet.
		/// </summary>
		private                 int     lastI = -1;
		private                 int     lastJ = -1;
		/// <summary>
		/// Number of animation frame textures kept per animated maxitile; it must exceed every
		/// animatedTilesTime value (0 to 2) for DrawMaxiTile to index sourceTex with that counter.
		/// </summary>
		private      int maxAnimations = 1;
		/// <summary>
		/// Tint passed to tile draws. DrawAllTiles sets it to Globals.tintColor for its pass and
		/// back to White afterwards, so tiles rendered into targets stay untinted and DrawMaxiTile
		/// applies the tint when it draws the target.
		/// </summary>
		private      Color tileColor   = Color.White;
		private static Tile preRenderedTargets = null;
		/// <summary>
		/// Indexed [column, row, layer] with layer 0 below characters and 1 above; static, so the
		/// cached grid outlives a single map instance until InvalidateRTs.
		/// </summary>
		private static Tile[,,] MaxiTiles = null;
		private static int MaxiTileMatrixW = 0;
		private static int MaxiTileMatrixH = 0;
		/// <summary>
		/// Width and height, in maxitiles, of the grid actually drawn; set from outside. They bound
		/// the draw loops and are the modulus in CreateMaxiTile and ShiftTileMatrix, so they must
		/// be nonzero before any maxitile is built.
		/// </summary>
		public int MaxiTileDrawW = 0;
		public int MaxiTileDrawH = 0;
		private List<LightSource> sources;
		/// <summary>
		/// Reset by the constructor. lightMapScale divides the light target's resolution;
		/// n_lightsteps is how many horizontally shifted copies of each shadow map exist.
		/// </summary>
		private static int lightMapScale = 1;
		private static int n_lightsteps = 3;
		/// <summary>
		/// Created once, at render size divided by lightMapScale, and reused by every instance
		/// until InvalidateRTs disposes it.
		/// </summary>
		private static RenderTarget2D lightmap_rt;
		public  Texture2D             characterLightMap;
		public Texture2D LightMap;
		/// <summary>
		/// Indexed [step][source id]; source ids are positions in sources, so shadowMaps[f][l] and
		/// sources[l] describe the same light.
		/// </summary>
		private Texture2D[][] shadowMaps;
		/// <summary>
		/// Tile ids indexed [x, y, layer] with layers 0 to 2; 0 means an empty cell and is skipped
		/// by every draw loop.
		/// </summary>
		public ShortTable map_data;
		/// <summary>
		/// Per-tile-id flags; getLayer reads bits 1 and 16 to pick draw depths.
		/// </summary>
		public ShortTable passages;
		/// <summary>
		/// Camera offset in map pixels; subtracted from tile positions to get screen positions.
		/// </summary>
		public Point        oPos;
		private bool        disposed;

		/// <summary>
		/// Autotile animation frame (0 to 2) and light-map step (0, 1, 2, 1), both recomputed from
		/// total game time in Update.
		/// </summary>
		int animatedTilesTime;
		int steppingTilesTime;

		/// <summary>
		/// Set when a variable-driven light is rebuilt and cleared whenever CreateLightMapTex
		/// composites the lights.
		/// </summary>
		bool refresh;

		private DrawMode drawMode;
		internal Sprite_Minimap minimap;

		/// <summary>
		/// Scratch rectangles shared by the maxitile and direct-draw paths. utilityRectDest is the
		/// current tile's destination and utilityRectDrawn collects the bounding box of everything
		/// drawn into a maxitile.
		/// </summary>
		private static Rectangle utilityRectDest = new Rectangle();
		private static Rectangle utilityRectSource = new Rectangle();
		private static Rectangle utilityRectView = new Rectangle();
		private static Rectangle utilityRectDrawn = new Rectangle();
		private Point ooPos = new Point();
		private bool draw_chars_in_maxitiles = false;

		/// <summary>
		/// Resets the static light settings, sets maxAnimations, and creates the static light
		/// target only if the feature is on and no earlier instance has made it.
		/// </summary>
		public TileMap2D(Rectangle rect) {
			lightMapScale = 1;
			n_lightsteps = 3;

            // Low-memory mode keeps a single frame per maxitile, so animated autotiles are frozen
            // on frame 0 in the cached targets.
            maxAnimations = Constants.IsLowMemory ? 1 : 3;

            if (Constants.EnabledFeatures.HasFlag(Features.LIGHT_EFFECTS) && lightmap_rt == null) {
				lightmap_rt = TextureFactory.MakeRenderTarget(Globals.Device, Globals.renderSize.X / lightMapScale, Globals.renderSize.Y / lightMapScale, false, SurfaceFormat.Color, DepthFormat.None, "Tilemap2D.Constructor");
			}
		}
        
        //Draws the ground, including an auto tile data
		public void DrawBelow() {
			// Opens its own batch and closes it at the end, so it must not run inside another
			// Begin/End pair.
			Globals.SpriteBatchBegin(DrawContext.Map, SpriteSortMode.Deferred);

			Rectangle source = new Rectangle(0, 0, shadowMapTileS, shadowMapTileS);
			// The first drawn tile starts at minus the sub-tile remainder of the camera offset.
			// Example: oPos.X = 70 gives imin = 2 and X = -6, because tile 2 starts at pixel 64
			// and 64 - 70 = -6.
			Rectangle shadowDestination = new Rectangle(-oPos.X % shadowMapTileS, //calculate position in x
				                              -oPos.Y % shadowMapTileS, //calculate position in y
				                              shadowMapTileS, 
				                              shadowMapTileS);
			
			//Draw only the currently visible tiles
			
			int imin = oPos.X / shadowMapTileS;
			// One extra column covers the partly visible tile at the right edge when the offset is
			// not tile-aligned; the clamp stops at the map's edge.
			int imax = Math.Min(imin + Globals.renderSize.X / shadowMapTileS + 1, map_data.sizex);
			int jmin = oPos.Y / shadowMapTileS; //find the first tile (in y) to draw
			int jmax = Math.Min(jmin+Globals.renderSize.Y / shadowMapTileS + 1, map_data.sizey); //find the last tile (in y) to draw, do not draw anything past the map boundaries
			
			for (int i = imin; i < imax; i++) {
				for (int j = jmin; j < jmax;j++){
					// Only layer 0 is drawn here, every tile through DrawTileAx at depth 0.
					short mapValue = map_data[i, j, 0]; // get which tile to draw at position i j on layer 0 and draw it
					if (mapValue != 0)
						DrawTileAx(mapValue, ref source, ref shadowDestination, 0f, animatedTilesTime);
					shadowDestination.Y += shadowMapTileS;
                    
				}
				// Move one column right; the Y reset below restarts the next column at the top
				// row's offset.
				shadowDestination.X += shadowMapTileS;
				shadowDestination.Y = -oPos.Y % shadowMapTileS;
                // .. otherwise you can move the up and down unintentionally
            }
			
			Globals.SpriteBatch.End();
   
		}
        
        //No need to draw stuff above atm

		public void DrawAbove() {
		}
        
		/// <summary>
		/// Ids from firstTileB up to lastTileE go to the plain-sheet path; every other id,
		/// including A1 to A5, goes to the autotile path.
		/// </summary>
		private void DrawTile(short mapValue, ref Rectangle source, ref Rectangle destination, float layer, int currentStep) {
			if (mapValue >= firstTileB && mapValue < lastTileE) {
				DrawTileBCDE(mapValue, ref source, ref destination, layer);
			}
			else {
				DrawTileAx(mapValue, ref source, ref destination, layer, currentStep);
			}
		}

		private void DrawTileBCDE(short mapValue, ref Rectangle source, ref Rectangle destination, float layer) {
            // Example: mapValue 300 gives tileset Libraries.B + 1 and index 44, so indexH 0, row
            // 44 / 8 = 5 (Y 160) and column 44 % 8 = 4 (X 128). Index 130 would give indexH 1 and
            // land in the second 8-column half: X = 2 * 32 + 256 = 320, row 16 % 16 = 0.
            int tileset = (mapValue / 256) + (int)Libraries.B;
            int index = mapValue % 256;
			int indexH = index / 128;
            source.Y = (index / 8 % miniRectangleSize) * tileSize_source;
            source.X = index % 8 * tileSize_source + indexH * tileSize_source * 8;
			source.Width = tileSize_source;
			source.Height = tileSize_source;
			// Drawn with White rather than tileColor, so plain-sheet tiles ignore the tint
			// DrawAllTiles sets.
			Globals.SpriteBatch.Draw(bitmaps[tileset], destination, source, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer);
		}
        

        //Draw an axmapvalue tile

        private void DrawTileAx(short mapValue, ref Rectangle source, ref Rectangle destination, float layer, int currentStep) {
			// Source width and height are reset first because an earlier autotile draw leaves the
			// shared source rectangle two tiles wide and several tiles tall.
			int tileset = 0;
			short tileType = 0;
			int index = 0;
			int j = -1;
			int multiplier = -1;
			index = 0;
			tileSize_source = shadowMapTileS;
			source.Width = tileSize_source;
			source.Height = tileSize_source;
			// A5 ids use the same sheet layout as DrawTileBCDE; tileType stays 0, so the tile is
			// drawn whole.
			if (mapValue >= firstTileA5 && mapValue < lastTileA5) {
				tileset = (int)Libraries.A5;
				index = mapValue - firstTileA5;
				int indexHww = index / 128;
				source.Y = (index / 8 % miniRectangleSize) * tileSize_source;
				source.X = index % 8 * tileSize_source + indexHww * tileSize_source * 8;
            }
            else if (mapValue >= firstTileA1 && mapValue < lastTileA1) { // the auto tiles are 8 tiles large (the A1s have two pages)
				tileset = (int)Libraries.A1;
				index = mapValue - firstTileA1;
				multiplier = index / 48;
				j = index % 48;
				source.X = multiplier / 4 % 2 * tileSize_source * 8; //Calculate the x source rectangle
				source.Y = multiplier / 4 / 2 * tileSize_source * 6;
				int frameKind = multiplier % 4;

				if (index >= 0 && index < firstTileA5) {
					// The top-left area is arranged differently: kinds 0 and 1 animate sideways
					// (-3) from the left edge, top and half-way down, while kinds 2 and 3 are
					// static three-tall blocks in column 6.
					if (source.X == 0 && source.Y == 0 ) {
						switch(frameKind) {
							case 0: tileType = -3; source.Y += 0; source.X += 0; break;
							case 1: tileType = -3; source.Y += 3 * tileSize_source; source.X += 0; break;
							case 2: tileType = 3; source.Y += 0; source.X += 6 * tileSize_source; break;
							case 3: tileType = 3; source.Y += 3 * tileSize_source; source.X += 6 * tileSize_source; break;
						}
					} else {
						// In every other area, kinds 0 and 2 animate sideways (-3) from the left
						// and kinds 1 and 3 animate downward (-1) from column 6; kinds 2 and 3 sit
						// three tiles lower.
						switch(frameKind) {
							case 0: tileType = -3; source.Y += 0; source.X += 0; break;
							case 1: tileType = -1; source.Y += 0; source.X += 6 * tileSize_source; break;
							case 2: tileType = -3; source.Y += 3 * tileSize_source; source.X += 0; break;
							case 3: tileType = -1; source.Y += 3 * tileSize_source; source.X += 6 * tileSize_source; break;
						}
					}
				}
			}else if (isTileA2(mapValue)) {
                
				// A2 kinds sit eight per row in blocks two tiles wide and three tall. Example:
				// mapValue 3251 gives index 435, multiplier 9, variant 3, Y (9 / 8) * 96 = 96 and
				// X (9 % 8) * 64 = 64.
				tileset = (int)Libraries.A2;
				tileType = 3;
				index = mapValue - firstTileA2; // 48 tiles large
                
				j = (index % 48);
				multiplier = index / 48;

				if (index >= 0 && index < firstTileA5) {
					source.Y = (multiplier / 8) * 3 * tileSize_source;
					source.X = multiplier % 8 * 2 * tileSize_source;
					
                    // Table kinds (last column of each A2 row) switch to rectanglesTable and draw
                    // slightly deeper, so the overlapping pieces of neighbouring tiles sort in
                    // front of them.
                    if(isTable(mapValue)) {
						//special case
						tileType = 4;
                        layer -= 0.005f;
					}
				}
			}
			else if (isTileA3(mapValue)) { // the same as before roughly except the index
				// A3 blocks are only two tiles tall, so each row of eight kinds advances Y by 64
				// pixels instead of 96.
				tileset = (int)Libraries.A3;
				tileType = 2;
				index = mapValue - firstTileA3;
				j = (index % 48);
				multiplier = index / 48;

				if (index >= 0 && index < firstTileA5) {
					source.Y = (multiplier / 8) * 2 * tileSize_source;
					source.X = multiplier % 8 * 2 * tileSize_source;
				}
			}
			else if (isTileA4(mapValue)) {
				// A4 ids fall into six bands of 384 ids (eight kinds each), alternating three-tall
				// and two-tall blocks at fixed sheet rows: from firstTileA4 row 0, +384 row 3,
				// +768 row 5, +1152 row 8, lastTileA4 row 10, lastTileA4 + 384 row 13. Inside a
				// band, index / 48 picks the two-tile-wide column.
				tileset = (int)Libraries.A4;
				if (mapValue >= lastTileA4) { //different rules there
					if (mapValue >= lastTileA4 + 384) {
						index = mapValue - (lastTileA4 + 384);
						source.Y = 13 * tileSize_source;
						tileType = 2;
					}
					else {
						index = mapValue - lastTileA4;
						source.Y = 10 * tileSize_source;
						tileType = 3;
					}
				}
				else if (mapValue >= firstTileA4 + 768) {
					if (mapValue >= firstTileA4 + 768 + 384) {
						index = mapValue - (firstTileA4 + 768 + 384);
						source.Y = 8 * tileSize_source;
						tileType = 2;
					}
					else {
						index = mapValue - (firstTileA4 + 768);
						source.Y = 5 * tileSize_source;
						tileType = 3;
					}
				}
				else if (mapValue >= firstTileA4) {
					if (mapValue >= firstTileA4 + 384) {
						index = mapValue - (firstTileA4 + 384);
						source.Y = 3 * tileSize_source;
						tileType = 2;
					}
					else {
						index = mapValue - firstTileA4;
						source.Y = 0;
						tileType = 3;
					}
				}
				j = (index % 48);
				source.X = (index / 48) * 2 * tileSize_source; // copied from A2
			}
            
			// tileType 0 covers A5 ids and ids that match no autotile range; for the latter
			// tileset and source position stay at their defaults.
			if (tileType == 0) {
				//Draw as it is, no tiling is necessary
				Globals.SpriteBatch.Draw(bitmaps[tileset], destination, source, tileColor, 0f, Vector2.Zero, SpriteEffects.None, layer);
			}
			else {
				// Autotile blocks are two tiles wide; table blocks are three tall like |tileType|
				// 3, other blocks |tileType| tall.
				source.Width = tileSize_source * 2;
				if (tileType == 4) {
					source.Height = tileSize_source * 3;
				}
				else {
					source.Height = tileSize_source * Math.Abs(tileType);
				}
				drawVariantX(bitmaps[tileset], ref destination, ref source, tileType, j, false, layer, currentStep);
			}
		}
        
		/// <summary>
		/// Picks the piece list for the variant by |tileType| and draws the tile as four 16-pixel
		/// quarters plus, for table rows, two extra pieces. An unknown type or out-of-range variant
		/// returns without drawing anything. Negative types animate by sliding the whole source
		/// block by a fixed step per currentStep.
		/// </summary>
		private void drawVariantX(Texture2D bitmap, ref Rectangle originalDestination, ref Rectangle source, short tileType, int autotileVariant, bool isMiniMap, float layer, int currentStep) {
			short tileVariantType = Math.Abs(tileType);
			if (tileVariantType == 1 && autotileVariant < rectangles12.GetLength(0)) {
				rectanglesToDraw = rectangles12[autotileVariant];
			}
			else if (tileVariantType == 2 && autotileVariant < rectangles22.GetLength(0)) {
				rectanglesToDraw = rectangles22[autotileVariant];
			}
			else if (tileVariantType == 3 && autotileVariant < rectangles32.GetLength(0)) {
				rectanglesToDraw = rectangles32[autotileVariant];
			}
			else if (tileVariantType == 4 && autotileVariant < rectangles32.GetLength(0)) {
				rectanglesToDraw = rectanglesTable[autotileVariant];
			}
			else {
				return;
			}
			// Quarter-size destination cells: a 32-pixel tile becomes four 16-pixel cells placed
			// by piece index.
			variantDestination.X = originalDestination.X;
			variantDestination.Y = originalDestination.Y;
			variantDestination.Width = originalDestination.Width / 2;
			variantDestination.Height = originalDestination.Height / 2;

			// The minimap branch draws only the first four pieces, always in White and without
			// animation offset, using fresh rectangles instead of the shared scratch source.
			if (isMiniMap) {
				for (int c = 0; c < 4; c++) {
					Rectangle miniSource = new Rectangle(
						source.X + ((rectanglesToDraw[c] - 1) % 4) * miniRectangleSize,  
						source.Y + ((rectanglesToDraw[c] - 1) / 4) * miniRectangleSize, 
						miniRectangleSize, 
						miniRectangleSize);

					//tiny distances! we need to snap the image to the right position
					variantDestination.X = originalDestination.X + (c % 2) * variantDestination.Width;
					variantDestination.Y = originalDestination.Y + (c / 2) * variantDestination.Height;

					Globals.SpriteBatch.Draw(bitmap, variantDestination, miniSource, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer);
				}
				return;
			}

			// -1 steps down one tile per frame and -3 steps right two tiles per frame;
			// non-negative types use no offset. Example: tileType -3 at currentStep 2 reads the
			// source 128 pixels to the right.
			if (tileType < 0) {
				if (tileType == -1) {
                    //south
					animatedDelta.X = 0;
					animatedDelta.Y = tileSize_source;
				}
				else if (tileType == -3) {
                    //right
					animatedDelta.X = tileSize_source * 2;
					animatedDelta.Y = 0;
				}
			}
			else {
				animatedDelta.X = 0;
				animatedDelta.Y = 0;
			}
			// Pieces 0 to 3 go to column i % 2 and row i / 2 of the quarter grid.
			for (int i = 0; i < rectanglesToDraw.Length; i++) {
				// Extra pieces 4 and 5 land in row 2, one quarter below the tile, pulled up 4
				// pixels with their top 4 source pixels cut off. Example: destination Y 0 and
				// height 32 give Y 28 and height 12, so the piece covers 28 to 40 and overhangs
				// the cell below by 8 pixels, one depth step in front.
				if (i > 3) {
					miniRectangleSource.X = source.X + animatedDelta.X * currentStep + ((rectanglesToDraw[i] - 1) % 4) * miniRectangleSize;
					miniRectangleSource.Y = source.Y + animatedDelta.Y * currentStep + ((rectanglesToDraw[i] - 1) / 4) * miniRectangleSize + 4;
					miniRectangleSource.Height -= 4;
					variantDestination.X = originalDestination.X + i % 2 * variantDestination.Width;
					variantDestination.Y = originalDestination.Y + i / 2 * variantDestination.Height - 4;
					variantDestination.Height -= 4;
					Globals.SpriteBatch.Draw(bitmap, variantDestination, miniRectangleSource, tileColor, 0f, Vector2.Zero, SpriteEffects.None, layer + 0.001f);
					// Restoring both heights matters because these rectangles are shared statics
					// reused by the next piece and the next tile.
					miniRectangleSource.Height += 4;

					variantDestination.Height += 4;

				}
				else {
					miniRectangleSource.X = source.X + animatedDelta.X * currentStep + ((rectanglesToDraw[i] - 1) % 4) * miniRectangleSize;
					miniRectangleSource.Y = source.Y + animatedDelta.Y * currentStep + ((rectanglesToDraw[i] - 1) / 4) * miniRectangleSize;

					//tiny distances! we need to snap the image to the right position
					variantDestination.X = originalDestination.X + i % 2 * variantDestination.Width;
					variantDestination.Y = originalDestination.Y + i / 2 * variantDestination.Height;

					Globals.SpriteBatch.Draw(bitmap, variantDestination, miniRectangleSource, tileColor, 0f, Vector2.Zero, SpriteEffects.None, layer);

				}
			}

		}

		/// <summary>
		/// Guarded by disposed, so a second call does nothing. Only per-instance resources are
		/// released here; the static render targets stay alive until InvalidateRTs.
		/// </summary>
		public void Dispose() {
			if (disposed) {
				return;
			}
			if (sources != null) {
				foreach (LightSource light in sources) {
					light.Dispose();
				}
				sources.Clear();
			}
			if (shadowMaps != null) {
				foreach (var texts in shadowMaps) {
					foreach (var tex in texts) {
						MC.Dispose(tex);
					}
				}
				shadowMaps = null;
			}

			if (fixed_chars != null) {
				foreach (Sprite_Character spr in fixed_chars) {
					spr.dispose();
				}
				fixed_chars.Clear();
			}
			if (minimap != null) {
				minimap.dispose();
			}
			if (characterLightMap != null) {
				MC.Dispose(characterLightMap);
			}
			LightMap = null;
			fixed_chars = null;
			map_data = null;
			passages = null;
			rectanglesToDraw = null;
			disposed = true;
		}

		public void Update() {
			// Changes every half second and cycles 0, 1, 2; used as the autotile animation step
			// and as the frame index into animated maxitiles.
			animatedTilesTime = (int)((Globals.TotalGameTime.TotalSeconds / .5) % 3); 
			// Steps every 0.2 seconds through 0 to 3; the next line maps 3 to 1 (3 - 2 * 1),
			// giving 0, 1, 2, 1 so the light offset swings back and forth.
			steppingTilesTime = (int)((Globals.TotalGameTime.TotalSeconds / .2) % 4); 
			steppingTilesTime = steppingTilesTime - 2 * (steppingTilesTime / 3);
			if (minimap != null) {
				minimap.update();
			}
		}
        
		public void Propertiesbitmaps(int index) {
			
		}

		/// <summary>
		/// drawMode starts as preRenderedFull, the enum's first value, so pre_draw must run before
		/// this to set the real mode and build the targets that mode reads.
		/// </summary>
		internal void DrawNoLight() {
			DrawTiles();
			if (minimap != null) {
				minimap.Draw(0);
			}
		}

		/// <summary>
		/// Wall-like tiles (A3 and all ids from A4 upward) cast the automatic shadow onto the cell
		/// to their right.
		/// </summary>
		private static bool isShadowCaster(short mapValue) {
			if (isTileA3(mapValue) || isTileA4(mapValue)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only ground-like tiles (A2 and A5) receive the automatic shadow.
		/// </summary>
		private static bool isShadowReceiver(short mapValue) {
			if (isTileA2(mapValue) || isTileA5(mapValue)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Also passed as the predicate to map_data.test when CreateMaxiTile decides whether a
		/// region is animated.
		/// </summary>
		private static bool isTileA1(short mapValue) {
			return mapValue >= firstTileA1 && mapValue < lastTileA1;
		}

		private static bool isTileA2(short mapValue) {
			return mapValue >= firstTileA2 && mapValue < lastTileA2;
		}

		private static bool isTileA3(short mapValue) {
			return mapValue >= firstTileA3 && mapValue < lastTileA3;
		}

		private static bool isTileA4(short mapValue) {
			return mapValue >= firstTileA4;
		}

		private static bool isTileA5(short mapValue) {
			return mapValue >= firstTileA5 && mapValue < lastTileA5;
		}
        
        //Return maxitile of the selected type (above/below)
		private Tile CreateMaxiTile(int ii, int jj, int sizeInTilesX, int sizeInTilesY, bool overCharacters, Tile tile) {
			// Same as the full overload with no extra pixel offset, used for every grid maxitile.
			return CreateMaxiTile(ii, jj, sizeInTilesX, sizeInTilesY, overCharacters, tile, 0, 0);
		}

		/// <summary>
		/// Renders the map region for grid cell (ii, jj), wrapped by the draw-grid size, into the
		/// Tile's textures, one per animation frame, then records the drawn part in tile.bounds.
		/// Example: sizeInTiles 4, 32-pixel tiles, ii 3, jj 1 view pixels (384, 128) to (512, 256),
		/// tiles 12 to 15 across. The render target is left switched; callers run
		/// RestoreDrawSettings afterwards.
		/// </summary>
		private Tile CreateMaxiTile(int ii, int jj, int sizeInTilesX, int sizeInTilesY, bool overCharacters, Tile tile, int offX_px, int offY_px) {
			ii %= MaxiTileDrawW;
			jj %= MaxiTileDrawH;

			int w = sizeInTilesX * tileSize_destination;
			int h = sizeInTilesY * tileSize_destination;
			int tilesDrawn = 0;
			utilityRectView.X = ii * w + offX_px;
			utilityRectView.Y = jj * h + offY_px;
			utilityRectView.Width = w;
			utilityRectView.Height = h;
			utilityRectDest.X = 0;
			utilityRectDest.Y = 0;
			utilityRectDest.Width = tileSize_destination;
			utilityRectDest.Height = tileSize_destination;
			utilityRectSource.X = 0;
			utilityRectSource.Y = 0;
			utilityRectSource.Width = tileSize_source;
			utilityRectSource.Height = tileSize_source;
			// The drawn box starts inverted (positive corner, negative size) so the first union in
			// FillWithTiles collapses it onto the first drawn tile.
			utilityRectDrawn.X = w;
			utilityRectDrawn.Y = h;
			utilityRectDrawn.Width = -w;
			utilityRectDrawn.Height = -h;
			int oPosX = utilityRectView.X;
			int oPosY = utilityRectView.Y;
			int imin, imax;
			// On looping maps the range may run past the map edge and FillWithTiles wraps it with
			// %; otherwise it is clamped to the map, and a misaligned view takes one extra tile.
			if (Globals.game_set.loop_horizontal) {
				imin = utilityRectView.X / tileSize_destination;
				imax = imin + sizeInTilesX;
			}else{
				imin = Math.Max(utilityRectView.X / tileSize_destination, 0);
				imax = Math.Min(imin + sizeInTilesX + (utilityRectView.X % tileSize_destination > 0 ? 1 : 0), map_data.sizex);
			}
			int jmin, jmax;
			if (Globals.game_set.loop_vertical) {
				jmin = utilityRectView.Y / tileSize_destination;
				jmax = jmin + sizeInTilesY;
			}else{
				jmin = Math.Max(utilityRectView.Y / tileSize_destination, 0);
				jmax = Math.Min(jmin + sizeInTilesY + (utilityRectView.Y % tileSize_destination > 0 ? 1 : 0), map_data.sizey);
			}
			
			// Above-character maxitiles are never marked animated; below ones are, when
			// map_data.test reports A1 ids in the cell range across layers 0 to 2, and then get
			// one rendering per animation frame.
			tile.animated = (!overCharacters) && map_data.test(imin, imax, jmin, jmax, 0, 2, isTileA1);
			int numberOfAnimations = 1;
			if (tile.animated) {
				numberOfAnimations = maxAnimations;
			}
			for (int multiple = 0; multiple < numberOfAnimations; multiple++) {
				// Each frame goes into its own texture, cleared to transparent and sorted front to
				// back so getLayer depths order the pieces; currentStep equals the frame index.
				Globals.Graphics.SetRenderTarget(tile.sourceTex[multiple] as RenderTarget2D);
				Globals.Device.Clear(Color.Transparent);
				Globals.SpriteBatchBegin(DrawContext.Null, SpriteSortMode.FrontToBack);
				FillWithTiles(overCharacters, w, h, out tilesDrawn, oPosX, oPosY, imin, imax, jmin, jmax, multiple);
				Globals.SpriteBatch.End();
			}
			// If nothing fell in this layer band the tile is marked empty and its old bounds are
			// left as they were; drawers skip empty tiles.
			if (tilesDrawn > 0 && Ext_Generic.Area(utilityRectDrawn) > 0) {
				tile.isEmpty = false;
				tile.bounds.X = utilityRectDrawn.X;
				tile.bounds.Y = utilityRectDrawn.Y;
				tile.bounds.Width = utilityRectDrawn.Width;
				tile.bounds.Height = utilityRectDrawn.Height;
			}else{
				tile.isEmpty = true;
			}
			return tile;
		}

		/// <summary>
		/// Draws the visible part of the map straight into the current batch each frame. Here imin
		/// and jmin hold how many tiles fit in mapMaxWidth and mapMaxHeight, not start indices;
		/// imin_ to imax_ and jmin_ to jmax_ are the actual ranges. Example: mapMaxWidth 640 and
		/// oPos.X 70 give imin 20, imin_ 2 and imax_ min(23, sizex).
		/// </summary>
		private void DrawWithoutRTs() {

			// Screen shake moves the view horizontally by subtracting it from the camera offset.
			int oPosX = oPos.X - (int)Globals.game_map.screen.shake;
			int oPosY = oPos.Y;
			int di = 0;
			int dj = 0;
			int imin = Math.Min(map_data.sizex, Globals.mapMaxWidth / shadowMapTileS);
			int jmin = Math.Min(map_data.sizey, Globals.mapMaxHeight / shadowMapTileS);
			int sizeX = imin*tileSize_destination;
			int sizeY = jmin*tileSize_destination;
			utilityRectView.X = di * sizeX + oPosX;
			utilityRectView.Y = dj * sizeY + oPosY;
			utilityRectView.Width = sizeX;
			utilityRectView.Height = sizeY;
			utilityRectDest.X = 0;
			utilityRectDest.Y = 0;
			utilityRectDest.Width = tileSize_destination;
			utilityRectDest.Height = tileSize_destination;
			utilityRectSource.X = 0;
			utilityRectSource.Y = 0;
			utilityRectSource.Width = tileSize_source;
			utilityRectSource.Height = tileSize_source;
			utilityRectDrawn.X = sizeX;
			utilityRectDrawn.Y = sizeY;
			utilityRectDrawn.Width = -sizeX;
			utilityRectDrawn.Height = -sizeY;
			int realOPosX = utilityRectView.X;
			int realOPosY = utilityRectView.Y;
			int imin_, imax_;
			if (Globals.game_map.loop_horizontal) {
				imin_ = utilityRectView.X / tileSize_destination;
				imax_ = imin_ + imin;
			}else{
				imin_ = Math.Max(utilityRectView.X / tileSize_destination, 0);
				imax_ = Math.Min(imin_ + imin + (utilityRectView.X % tileSize_destination > 0 ? 1 : 0), map_data.sizex);
			}
			int jmin_, jmax_;
			if (Globals.game_map.loop_vertical) {
				jmin_ = utilityRectView.Y / tileSize_destination;
				jmax_ = jmin_ + jmin;
			}else{
				jmin_ = Math.Max(utilityRectView.Y / tileSize_destination, 0);
				jmax_ = Math.Min(jmin_ + jmin + (utilityRectView.Y % tileSize_destination > 0 ? 1 : 0), map_data.sizey);
			}
			DrawAllTiles(sizeX, sizeY, realOPosX, realOPosY, imin_, imax_, jmin_, jmax_);
        }
        

        //Calculate animated tiles given the stage
		private void DrawAllTiles(int sizeX, int sizeY, int oPosX, int oPosY, int imin, int imax, int jmin, int jmax) {
			// Same per-cell, per-layer dispatch as FillWithTiles but with no layer band and no
			// drawn-area tracking: every non-empty layer is drawn at depth getLayer / 200.
			int i_, j_;
			short tile = 0;
			utilityRectDest.Width = tileSize_destination;
			utilityRectDest.Height = tileSize_destination;
			tileColor = Globals.tintColor;
			for (int i = imin; i < imax; i++) {
				i_ = i % map_data.sizex;
				for (int j = jmin; j < jmax; j++) {
					j_ = j % map_data.sizey;
					for (int k = 0; k < 3; k++) {
						tile = map_data[i_, j_, k];
						if (tile != 0) {
							utilityRectDest.X = i_ * tileSize_destination - oPosX;
							utilityRectDest.Y = j_ * tileSize_destination - oPosY;
							if (k == 0) {
								DrawTileAx(tile, ref utilityRectSource, ref utilityRectDest, getLayer(k, tile) / 200f, animatedTilesTime);
							}
							else if (k == 1) {
								DrawTile(tile, ref utilityRectSource, ref utilityRectDest, getLayer(k, tile) / 200f, animatedTilesTime);	
							}
							else {
								DrawTileBCDE(tile, ref utilityRectSource, ref utilityRectDest, getLayer(k, tile) / 200f);
							}

							// Automatic shadows are laid over layer 0 only, at a depth between
							// layer-0 tiles and layer 1.
							if (k == 0 && isShadow(i_, j_)) {
								DrawRPGMShadows(0.075f);
							}
						}
						// The top visible row also redraws a table tile from the row just above
						// the range: its extra pieces overhang 8 pixels into the visible row, and
						// that row above is otherwise never drawn.
						if (k == 0 && j_ == jmin && jmin > 0 && isTable(map_data[i_, j_ - 1, k])) {
							utilityRectDest.X = i_ * tileSize_destination - oPosX;
							utilityRectDest.Y = (j_ - 1) * tileSize_destination - oPosY;
							DrawTileAx(map_data[i_, j_ - 1, k], ref utilityRectSource, ref utilityRectDest, getLayer(k, map_data[i_, j_ - 1, k]) / 200f, animatedTilesTime);
						}
					}
				}
			}
			//now do chars
			int posX1;
			// Sprite box: centred on the tile horizontally (src width / 2 back, then 16 forward)
			// with its bottom on the tile's bottom edge. Only sprites whose box overlaps the drawn
			// area are drawn, at depth z + 10 with the current tint.
			int posX2;
			int posY1;
			int posY2;
			foreach (var ch in fixed_chars) {
				posX1 = ch.character.x * shadowMapTileS - oPosX - ch.src_rect.Width / 2 + miniRectangleSize;
				posX2 = posX1 + ch.src_rect.Width;
				posY1 = (ch.character.y + 1) * shadowMapTileS - oPosY - ch.src_rect.Height;
				posY2 = posY1 + ch.src_rect.Height;
				if (posX2 > 0 && posX1 < sizeX && posY1 < sizeY && posY2 > 0) {
					ch.DrawInstant(new Vector2(ch.character.x * shadowMapTileS - oPosX, ch.character.y * shadowMapTileS - oPosY), ch.z + 10, tileColor);
				}	
			}
			tileColor = Color.White;
		}

		/// <summary>
		/// Draws one layer band of a maxitile region for one animation step and counts what it
		/// drew. On step 0 it also grows utilityRectDrawn to cover each drawn tile, clamped to the
		/// region; later steps draw the same cells, so the box is computed once. Example: first
		/// tile at (32, 64) in a 128-pixel region turns (128, 128, -128, -128) into (32, 64, 32,
		/// 32).
		/// </summary>
		private void FillWithTiles(bool overCharacters, int sizeX, int sizeY, out int tilesDrawn, int oPosX, int oPosY, int imin, int imax, int jmin, int jmax, int currentStep) {
			int i_, j_;
			short tile = 0;
			float layer = 0f;
			tilesDrawn = 0;
			// Below-character maxitiles take depths in (0, 0.325], above-character ones (0.325,
			// 1].
			float[] width = overCharacters ? highestLayerBounds : lowestLayerBounds;
			utilityRectDest.Width = tileSize_destination;
			utilityRectDest.Height = tileSize_destination;
			
			for (int i = imin; i < imax; i++) {
				i_ = i % map_data.sizex;
				for (int j = jmin; j < jmax; j++) {
					j_ = j % map_data.sizey;
					for (int k = 0; k < 3; k++) {
						tile = map_data[i_, j_, k];
						if (tile != 0) {
							layer = getLayer(k, tile) / 200f;

                            if (width[0] < layer && layer <= width[1]) {
								utilityRectDest.X = (i_) * tileSize_destination - oPosX;
								utilityRectDest.Y = (j_) * tileSize_destination - oPosY;
								tilesDrawn++;
								if (currentStep == 0) {
									//pre-calculate the minimum area to cover with render targets, as a speed up for old computers, new ones will be faster the other way
									int px = utilityRectDrawn.Right;
									int py = utilityRectDrawn.Bottom;
									utilityRectDrawn.X = Math.Max(Math.Min(utilityRectDrawn.X, utilityRectDest.X), 0);
									utilityRectDrawn.Y = Math.Max(Math.Min(utilityRectDrawn.Y, utilityRectDest.Y), 0);
									utilityRectDrawn.Width = Math.Min(Math.Max(px, utilityRectDest.Right), sizeX) - utilityRectDrawn.X;
									utilityRectDrawn.Height = Math.Min(Math.Max(py, utilityRectDest.Bottom), sizeY) - utilityRectDrawn.Y;
								}
								if (k == 0) {
									DrawTileAx(tile, ref utilityRectSource, ref utilityRectDest, layer, currentStep);
								}
								else if (k == 1) {
									DrawTile(tile, ref utilityRectSource, ref utilityRectDest, layer, currentStep);	
							    }
								else {
									DrawTileBCDE(tile, ref utilityRectSource, ref utilityRectDest, layer);
								}
								

								if (k == 0 && (!overCharacters) && isShadow(i_, j_)) {
									DrawRPGMShadows(0.075f);
								}
							}
						}
						// Only the below layer handles the table overhang from the row above. The
						// drawn box is grown with the destination set on the current row, where
						// the overhang lands, and the table is then drawn one row up.
						if (!overCharacters && k == 0 && j_ == jmin && jmin > 0 && isTable(map_data[i_, j_ - 1, k])) {
							tilesDrawn++;
							utilityRectDest.X = i_ * tileSize_destination - oPosX;
							utilityRectDest.Y = j_ * tileSize_destination - oPosY;
							if (currentStep == 0) {
								//pre-calculate the minimum area to cover with render targets, as a speed up for old computers, new ones will be faster the other way
								int px = utilityRectDrawn.Right;
								int py = utilityRectDrawn.Bottom;
								utilityRectDrawn.X = Math.Max(Math.Min(utilityRectDrawn.X, utilityRectDest.X), 0);
								utilityRectDrawn.Y = Math.Max(Math.Min(utilityRectDrawn.Y, utilityRectDest.Y), 0);
								utilityRectDrawn.Width = Math.Min(Math.Max(px, utilityRectDest.Right), sizeX) - utilityRectDrawn.X;
								utilityRectDrawn.Height = Math.Min(Math.Max(py, utilityRectDest.Bottom), sizeY) - utilityRectDrawn.Y;
                            }

							//Draw tables (i.e the longer highest part of a tile)
							utilityRectDest.Y = ((j_ - 1)) * tileSize_destination - oPosY;
							DrawTileAx(map_data[i_, j_ - 1, k], ref utilityRectSource, ref utilityRectDest, getLayer(k, map_data[i_, j_ - 1, k]) / 200f, currentStep);
						}
					}
				}
			}
			// Characters are baked into the maxitile when their depth falls in this band.
			if (fixed_chars != null) {
				foreach (Sprite_Character ch in fixed_chars) {
					tilesDrawn = draw_sprite_in_maxitile(sizeX, sizeY, tilesDrawn, oPosX, oPosY, currentStep, width, ch);
				}
			}
		}

		/// <summary>
		/// Adds one character to the maxitile being rendered when its box overlaps the region and z
		/// / 200 is in the layer band, growing the drawn box on step 0. Returns the updated count.
		/// Example: character x 5, oPosX 128 and a 32-pixel-wide frame give posX 160 - 128 - 16 +
		/// 16 = 32. It draws in White; the tint is applied when the maxitile is drawn.
		/// </summary>
		private static int draw_sprite_in_maxitile(int sizeX, int sizeY, int tilesDrawn, int oPosX, int oPosY, int currentStep, float[] layerDepthBounds, Sprite_Character sprite) {
			int posX = sprite.character.x * shadowMapTileS - oPosX - sprite.src_rect.Width / 2 + miniRectangleSize;
			int posX2 = posX + sprite.src_rect.Width;
			int posY = (sprite.character.y + 1) * shadowMapTileS - oPosY - sprite.src_rect.Height;
			int posY2 = posY + sprite.src_rect.Height;
            if (posX2 > 0 && posX < sizeX && posY < sizeY && posY2 > 0 && sprite.z / 200f > layerDepthBounds[0] && sprite.z / 200f <= layerDepthBounds[1]) {
                if (currentStep == 0) {
					//pre-calculate the minimum area to cover with render targets, as a speed up for old computers, new ones will be faster the other way
					int px = utilityRectDrawn.Right;
					int py = utilityRectDrawn.Bottom;
					utilityRectDrawn.X = Math.Max(Math.Min(utilityRectDrawn.X, posX), 0);
					utilityRectDrawn.Y = Math.Max(Math.Min(utilityRectDrawn.Y, posY), 0);
					utilityRectDrawn.Width = Math.Min(Math.Max(px, posX2), sizeX) - utilityRectDrawn.X;
					utilityRectDrawn.Height = Math.Min(Math.Max(py, posY2), sizeY) - utilityRectDrawn.Y;
				}
				tilesDrawn++;
				sprite.DrawInstant(new Vector2(sprite.character.x * shadowMapTileS - oPosX, sprite.character.y * shadowMapTileS - oPosY), sprite.z + 10, Color.White);
			}
			return tilesDrawn;
		}

		/// <summary>
		/// A receiver gets the shadow when the cells to its left and upper-left are both casters;
		/// the i &gt; 0 and j &gt; 0 checks keep those neighbour indices inside the map.
		/// </summary>
		private bool isShadow(int i, int j) {
			return i > 0 && j > 0 && isShadowReceiver(map_data[i, j, 0]) && isShadowCaster(map_data[i - 1, j, 0]) &&
			       isShadowCaster(map_data[i - 1, j - 1, 0]);
		}

		private bool isTable(short mapValue) {
			// Tables are the last kind of every row of eight A2 kinds. Example: mapValue 3152
			// gives (336 / 48) % 8 = 7, a table.
			return isTileA2(mapValue) && ((mapValue - firstTileA2) / 48) % 8 == 7;
		}

		/// <summary>
		/// Draws whichever cache the current mode uses. In preRenderedFull with an empty
		/// pre-rendered target the switch just breaks, so nothing is drawn that frame.
		/// </summary>
		private  void DrawTiles() {
			switch (drawMode) {
				case DrawMode.noFramebuffers: {
					DrawWithoutRTs();
					return;
				}
				case DrawMode.preRenderedFull: {
					if (preRenderedTargets.isEmpty == false) {
						// Starting from the texture's own bounds (origin 0, 0) lets DrawMaxiTile
						// add the tile offset and subtract oPos. In battle oPos is added back
						// first, so the target, already rendered with that offset, stays put on
						// screen.
						utilityRectDest = preRenderedTargets.sourceTex[0].Bounds;
						if (Globals.game_temp.in_battle) {
							utilityRectDest.X += oPos.X;
							utilityRectDest.Y += oPos.Y;
						}
						DrawMaxiTile(preRenderedTargets, (int)Globals.game_set.screen.shake);
						for (int i = 0; i < Math.Min(MaxiTileDrawW, MaxiTileMatrixW); i++) {
							for (int j = 0; j < Math.Min(MaxiTileDrawH, MaxiTileMatrixH); j++) {
								
								if (!MaxiTiles[i, j, 1].isEmpty) {
									// Pixel position of grid cell (lastI + i, lastJ + j). Example:
									// lastI 2, i 1, 4-tile maxitiles of 32 pixels give X 384.
									utilityRectDest.X = (lastI + i) * sizeInTiles * tileSize_destination;
									utilityRectDest.Y = (lastJ + j) * sizeInTiles * tileSize_destination;
									DrawMaxiTile(MaxiTiles[i, j, 1], (int)Globals.game_set.screen.shake);
								}
							}
						}
						return;
					}
					break;
				}
				case DrawMode.maxiTiles:
				default: {
					for (int i = 0; i < Math.Min(MaxiTileDrawW, MaxiTileMatrixW); i++) {
						for (int j = 0; j < Math.Min(MaxiTileDrawH, MaxiTileMatrixH); j++) {
							
							if (!MaxiTiles[i, j, 0].isEmpty) {
								utilityRectDest.X = (lastI + i) * sizeInTiles * tileSize_destination;
								utilityRectDest.Y = (lastJ + j) * sizeInTiles * tileSize_destination;
								FixLoop(i, j);
								DrawMaxiTile(MaxiTiles[i, j, 0], (int)Globals.game_set.screen.shake);
							}
							if (!MaxiTiles[i, j, 1].isEmpty) {
								utilityRectDest.X = (lastI + i) * sizeInTiles * tileSize_destination;
								utilityRectDest.Y = (lastJ + j) * sizeInTiles * tileSize_destination;
								FixLoop(i, j);
								DrawMaxiTile(MaxiTiles[i, j, 1], (int)Globals.game_set.screen.shake);
							}
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// On looping maps, cells past the map's width or height are pulled back by the map size
		/// modulo the maxitile size. Example: a 30-tile-wide map with grid column 8 (tile 32) gives
		/// 32 % 30 % 4 = 2, so X moves back 64 pixels.
		/// </summary>
		private void FixLoop(int i, int j) {
			if (Globals.game_set.loop_horizontal && (lastI + i) * sizeInTiles > Globals.game_set.width) {
				utilityRectDest.X -= (lastI + i) * sizeInTiles % Globals.game_map.width % sizeInTiles * tileSize_destination;
			}
			if (Globals.game_set.loop_vertical && (lastJ + j) * sizeInTiles > Globals.game_set.height) {
				utilityRectDest.Y -= (lastJ + j) * sizeInTiles % Globals.game_map.height % sizeInTiles * tileSize_destination;
			}
		}

		/// <summary>
		/// Called before drawing to choose the draw mode and bring the caches up to date. The
		/// static targets are created lazily here; the full map is rendered only while lastI and
		/// lastJ are still -1, and later calls with maxitiles only shift the grid.
		/// </summary>
		internal void pre_draw() {
			if (Constants.EnabledFeatures.HasFlag(Features.MAXITILES_FBO) == false) {
				drawMode = DrawMode.noFramebuffers;
				return;
			}
			
			if (MaxiTiles == null) {
				CreateMaxiTiles();
			}
			if (preRenderedTargets == null) {
				Texture2D[] texes = new Texture2D[maxAnimations];
				for (int i = 0; i < maxAnimations; i++) {
					// PreserveContents keeps the rendered map in each target after the device
					// switches to other render targets.
					texes[i] = TextureFactory.MakeRenderTarget(Globals.Device, Globals.mapMaxWidth, Globals.mapMaxHeight, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents, string.Format("Tilemap2D.PreRender{0}",i));
				}
				
				preRenderedTargets = new Tile(texes, new Rectangle(0, 0, Globals.mapMaxWidth, Globals.mapMaxHeight), 0.06f, true);
			}
			// Full pre-rendering is used when the whole map fits in mapMaxWidth by mapMaxHeight
			// pixels, and always in battle.
			if ((map_data.sizex * shadowMapTileS <= Globals.mapMaxWidth && map_data.sizey * shadowMapTileS <= Globals.mapMaxHeight) || Globals.game_temp.in_battle) {
				//This is the situation where we can prerender the whole map
				drawMode = DrawMode.preRenderedFull;
				if (lastI == -1 || lastJ == -1) {
					if (Globals.game_temp.in_battle) {
						CreateMaxiTile(0, 0, Math.Min(map_data.sizex, Globals.mapMaxWidth / shadowMapTileS), Math.Min(map_data.sizey, Globals.mapMaxHeight / shadowMapTileS), false, preRenderedTargets, oPos.X, oPos.Y);
                    } else {
						CreateMaxiTile(0, 0, Math.Min(map_data.sizex, Globals.mapMaxWidth / shadowMapTileS), Math.Min(map_data.sizey, Globals.mapMaxHeight / shadowMapTileS), false, preRenderedTargets);
                    }
					lastI = 0;
					lastJ = 0;
					// onlyAbove is true here because everything below characters is already in
					// preRenderedTargets.
					InitializeTileMatrix(oPos.X, oPos.Y, true);
				}
			}else{
				drawMode = DrawMode.maxiTiles;
				if (lastI == -1 || lastJ == -1) {
					InitializeTileMatrix(oPos.X, oPos.Y, false);
				}else{
					ShiftTileMatrix();
				}
			}
		}
        
		/// <summary>
		/// Sizes the grid to cover the largest drawable area plus a spare column and row for partly
		/// visible maxitiles. Example: mapMaxWidth 640 gives 20 tiles, (20 + 3) / 4 + 1 = 6
		/// columns; mapMaxHeight 480 gives 15 tiles, 5 rows. Layer 0 gets maxAnimations textures
		/// per cell; layer 1 gets one, since above-character maxitiles are never animated.
		/// </summary>
		private void CreateMaxiTiles() {
			int px = 0;
			int py = 0;
			px = Globals.mapMaxWidth / tileSize_source;
			MaxiTileMatrixW = (px + sizeInTiles - 1) / sizeInTiles + 1;		//dimension of maxitile matrix
			py = Globals.mapMaxHeight / tileSize_source;
			MaxiTileMatrixH = (py + sizeInTiles - 1) / sizeInTiles + 1;
			MaxiTiles = new Tile[MaxiTileMatrixW, MaxiTileMatrixH, 2];
			for (int i = 0; i < MaxiTileMatrixW; i++) {
				for (int j = 0; j < MaxiTileMatrixH; j++) {
					Texture2D[] texes = new Texture2D[maxAnimations];
					for (int multiple = 0; multiple < maxAnimations; multiple++) {
						texes[multiple] = TextureFactory.MakeRenderTarget(Globals.Device, sizeInTiles * shadowMapTileS, sizeInTiles * shadowMapTileS, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents, string.Format("Tilemap2D.MaxitileS{0}", multiple));
					}
					MaxiTiles[i, j, 0] = new Tile(texes, new Rectangle(0, 0, shadowMapTileS * sizeInTiles, shadowMapTileS * sizeInTiles), lowestLayerBounds[2], false);
					MaxiTiles[i, j, 1] = new Tile(new Texture2D[] { TextureFactory.MakeRenderTarget(Globals.Device, sizeInTiles * shadowMapTileS, sizeInTiles * shadowMapTileS, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents, "Tilemap2D.MaxitileS0") }, new Rectangle(0, 0, shadowMapTileS * sizeInTiles, shadowMapTileS * sizeInTiles), highestLayerBounds[2], false);

				}
			}
			RestoreDrawSettings();
		}

		/// <summary>
		/// utilityRectDest must already hold the maxitile's grid position in map pixels; this
		/// shifts it by the drawn bounds and the camera and draws only the t.bounds part of the
		/// texture. Anything outside mapMaxWidth by mapMaxHeight after wrapping is skipped, and
		/// shake is added only after that visibility test.
		/// </summary>
		private void DrawMaxiTile(Tile t, int shake) {
			utilityRectDest.Width = t.bounds.Width;
			utilityRectDest.Height = t.bounds.Height;
			utilityRectDest.X += t.bounds.X - oPos.X;
			utilityRectDest.Y += t.bounds.Y - oPos.Y;
			//If we are looping make sure the exceed rectangle is drawn in the opposite part of the screen
			if (Globals.game_set.loop_horizontal) {
				// Looping maps move maxitiles left of this line one map width right, so the far
				// side of the map shows past the seam. Example: mapMaxWidth 640 and a 30-tile map
				// give 640 - 960 + 32 = -288.
				int deltaWall = Globals.mapMaxWidth - Globals.game_map.width * shadowMapTileS + shadowMapTileS;
				if (utilityRectDest.X < deltaWall) {
					utilityRectDest.X = Globals.game_map.width * shadowMapTileS + utilityRectDest.X;
				}
			}
			if (utilityRectDest.X <= Globals.mapMaxWidth && utilityRectDest.X >= -utilityRectDest.Width) {
				if (Globals.game_set.loop_vertical) {
					int deltaFloor = Globals.mapMaxHeight - Globals.game_map.height * shadowMapTileS;
					if (utilityRectDest.Y < deltaFloor) {
						utilityRectDest.Y = Globals.game_map.height * shadowMapTileS + utilityRectDest.Y;
					}
				}
				if (utilityRectDest.Y <= Globals.mapMaxHeight && utilityRectDest.Y >= -utilityRectDest.Height) {
					utilityRectDest.X += shake;
					// With a single frame per maxitile, frame 0 is used instead of
					// animatedTilesTime, which can reach 2.
					if (t.animated && maxAnimations > 1) {
						Globals.SpriteBatch.Draw(t.sourceTex[animatedTilesTime], utilityRectDest, t.bounds, Globals.tintColor, 0f, Vector2.Zero, SpriteEffects.None, t.layer);
					}else{
						Globals.SpriteBatch.Draw(t.sourceTex[0], utilityRectDest, t.bounds, Globals.tintColor, 0f, Vector2.Zero, SpriteEffects.None, t.layer);
					}
				}
			}
		}

		/// <summary>
		/// Sets lastI and lastJ from the camera and rebuilds every cell of the draw grid; when
		/// onlyAbove is set only layer 1 is rendered.
		/// </summary>
		private void InitializeTileMatrix(int oPosX, int oPosY, bool onlyAbove) {
			if (Globals.game_set.loop_horizontal) {
				// Adding the map's pixel width before % wraps a negative camera offset into the
				// map. Example: sizex 40 and oPosX -64 give (1216) / 128 = 9.
				lastI = (oPosX + (map_data.sizex * tileSize_source)) % (map_data.sizex * tileSize_source) / (tileSize_source * sizeInTiles);
			}else{
				lastI = oPosX / (tileSize_source * sizeInTiles); //take x position in pixel, divide it by the number of pixels each maxitile from thematrix has
			}
			if (Globals.game_set.loop_vertical) {
				lastJ = (oPosY + (map_data.sizey * tileSize_source)) % (map_data.sizey * tileSize_source) / (tileSize_source * sizeInTiles);
			}else{
				lastJ = oPosY / (tileSize_source * sizeInTiles);
			}
			//Recreate whole matrix
			for (int i = 0; i < Math.Min(MaxiTileDrawW, MaxiTileMatrixW); i++) {
				for (int j = 0; j < Math.Min(MaxiTileDrawH, MaxiTileMatrixH); j++) {
					if (!onlyAbove) {
						CreateMaxiTile(i + lastI, j + lastJ, sizeInTiles, sizeInTiles, false, MaxiTiles[i, j, 0]);
					}
					CreateMaxiTile(i + lastI, j + lastJ, sizeInTiles, sizeInTiles, true, MaxiTiles[i, j, 1]);
				}
			}
			RestoreDrawSettings();
		}

		/// <summary>
		/// Compares the camera's maxitile cell with the last one, modulo the draw-grid size. A move
		/// of exactly one cell recycles one column or row of render targets; any other change only
		/// updates lastI and lastJ. The horizontal shift runs first, so the vertical shift already
		/// uses the new column ni.
		/// </summary>
		private void ShiftTileMatrix() {
			int ni = oPos.X / tileSize_destination / sizeInTiles;
			int nj = oPos.Y / tileSize_destination / sizeInTiles;
			if (ni == (lastI + 1 + MaxiTileDrawW) % MaxiTileDrawW) {
				ShiftGridLeft(ni, nj);
			}else if (ni == (lastI - 1 + MaxiTileDrawW) % MaxiTileDrawW) {
				ShiftGridRight(ni, nj);
			}
			lastI = ni;
			if (nj == (lastJ + 1 + MaxiTileDrawH) % MaxiTileDrawH) {
				ShiftGridUp(ni, nj);
			}else if (nj == (lastJ - 1 + MaxiTileDrawH) % MaxiTileDrawH) {
				ShiftGridDown(ni, nj);
			}
			lastJ = nj;
		}

		/// <summary>
		/// Camera moved up one cell: every column slides down and the Tiles from the bottom row are
		/// reused as the new top row, re-rendered for row newJ.
		/// </summary>
		private void ShiftGridDown(int newI, int newJ) {
			for (int i = 0; i < MaxiTileMatrixW; i++) {
				Tile tile_0 = MaxiTiles[i, MaxiTileMatrixH - 1, 0];
				Tile tile_1 = MaxiTiles[i, MaxiTileMatrixH - 1, 1];
				for (int j = MaxiTileMatrixH - 1; j > 0; j--) {
					MaxiTiles[i, j, 0] = MaxiTiles[i, j - 1, 0];
					MaxiTiles[i, j, 1] = MaxiTiles[i, j - 1, 1];
				}
				MaxiTiles[i, 0, 0] = CreateMaxiTile(i + newI, newJ, sizeInTiles, sizeInTiles, false, tile_0);
				MaxiTiles[i, 0, 1] = CreateMaxiTile(i + newI, newJ, sizeInTiles, sizeInTiles, true, tile_1);
			}
			RestoreDrawSettings();
		}

		/// <summary>
		/// Switches output back to the main buffer target after maxitile rendering; each builder
		/// and shift method ends with this.
		/// </summary>
		private static void RestoreDrawSettings() {
			Globals.Graphics.SetRenderTarget(Globals.BufferToTarget);
		}

		/// <summary>
		/// Camera moved down one cell: rows slide up and the old top row's Tiles are re-rendered as
		/// the bottom row.
		/// </summary>
		private void ShiftGridUp(int newI, int newJ) {
			for (int i = 0; i < MaxiTileMatrixW; i++) {
				Tile tile_0 = MaxiTiles[i, 0, 0];
				Tile tile_1 = MaxiTiles[i, 0, 1];
				for (int j = 1; j < MaxiTileMatrixH; j++) {
					MaxiTiles[i, j - 1, 0] = MaxiTiles[i, j, 0];
					MaxiTiles[i, j - 1, 1] = MaxiTiles[i, j, 1];
				}
				MaxiTiles[i, MaxiTileMatrixH - 1, 0] = CreateMaxiTile(i + newI, MaxiTileMatrixH - 1 + newJ, sizeInTiles, sizeInTiles, false, tile_0);
				MaxiTiles[i, MaxiTileMatrixH - 1, 1] = CreateMaxiTile(i + newI, MaxiTileMatrixH - 1 + newJ, sizeInTiles, sizeInTiles, true, tile_1);
			}
			RestoreDrawSettings();
		}

		/// <summary>
		/// Camera moved left one cell: columns slide right and the old last column is re-rendered
		/// as column 0 for grid column newI.
		/// </summary>
		private void ShiftGridRight(int newI, int newJ) {
			for (int j = 0; j < MaxiTileMatrixH; j++) {
				Tile tile_0 = MaxiTiles[MaxiTileMatrixW - 1, j, 0];
				Tile tile_1 = MaxiTiles[MaxiTileMatrixW - 1, j, 1];
				for (int i = MaxiTileMatrixW - 1; i > 0; i--) {
					MaxiTiles[i, j, 0] = MaxiTiles[i - 1, j, 0];
					MaxiTiles[i, j, 1] = MaxiTiles[i - 1, j, 1];
				}
				MaxiTiles[0, j, 0] = CreateMaxiTile(newI, j + newJ, sizeInTiles, sizeInTiles, false, tile_0);
				MaxiTiles[0, j, 1] = CreateMaxiTile(newI, j + newJ, sizeInTiles, sizeInTiles, true, tile_1);
			}
			RestoreDrawSettings();
		}

		/// <summary>
		/// Camera moved right one cell: columns slide left and the old first column is re-rendered
		/// as the last column.
		/// </summary>
		private void ShiftGridLeft(int newI, int newJ) {
			for (int j = 0; j < MaxiTileMatrixH; j++) {
				Tile tile_0 = MaxiTiles[0, j, 0];
				Tile tile_1 = MaxiTiles[0, j, 1];
				for (int i = 1; i < MaxiTileMatrixW; i++) {
					MaxiTiles[i - 1, j, 0] = MaxiTiles[i, j, 0];
					MaxiTiles[i - 1, j, 1] = MaxiTiles[i, j, 1];
				}
				MaxiTiles[MaxiTileMatrixW - 1, j, 0] = CreateMaxiTile(MaxiTileMatrixW - 1 + newI, j + newJ, sizeInTiles, sizeInTiles, false, tile_0);
				MaxiTiles[MaxiTileMatrixW - 1, j, 1] = CreateMaxiTile(MaxiTileMatrixW - 1 + newI, j + newJ, sizeInTiles, sizeInTiles, true, tile_1);
			}
			RestoreDrawSettings();
		}

		/// <summary>
		/// Draws the shadow piece from the B tileset over the current cell, with the height set to
		/// the source height for the draw and then restored so later tiles keep their size. Callers
		/// pass 0.075, which sorts it between layer-0 depths (0.01, 0.06) and layer 1 (0.1 and
		/// above).
		/// </summary>
		private void DrawRPGMShadows(float layer) {
			int initialHeight = utilityRectDest.Height;
			utilityRectDest.Height = shadow_source.Height;
			Globals.SpriteBatch.Draw(bitmaps[(int)Libraries.B], utilityRectDest, shadow_source, tileColor, 0f, Vector2.Zero, SpriteEffects.None, layer);
			utilityRectDest.Height = initialHeight;
		}

		/// <summary>
		/// Returns a depth before the / 200 the callers apply. Layer 0 gives 2 or 12 by passage bit
		/// 1, layer 1 gives 20 or 30 by the same bit, and layer 2 gives 160 with bit 16 set, 40
		/// without it. Only 160 reaches the above-character band.
		/// </summary>
		private float getLayer(int z, int tile_id) {
			int passage = passages.data[tile_id];
			switch (z) {
				case 0:
					if ((passage & 1) == 0) {
						return 2;
					}
					else {
						return 12;
					}
				case 1:
					if ((passage & 1) == 1) {
						return 30;
					}
					else {
						return 20;
					}
				default:
					if ((passage & 16) == 16) {
						return 160;
					}
					else {
						return 40;
					}
			}
		}

		/// <summary>
		/// With lighting on, rebuilds the light sources and, unless obstacles are off, the wall
		/// segments, then renders n_lightsteps shadow-map sets. Each set uses copies of the sources
		/// moved right by frame * shadowMapTileS / 32 pixels (0, 1 and 2 pixels with 32-pixel
		/// tiles).
		/// </summary>
		internal void CreateLightSubTextures(List<Sprite_Character> events) {
			if (Constants.EnabledFeatures.HasFlag(Features.LIGHT_EFFECTS)) {
				sources = new List<LightSource>();
				if (Globals.AutolightSettings.obstacles != ObstacleGenMode.OFF) {
					GenerateObstacles(shadowMapTileS);
				}
				GenerateSources(events, shadowMapTileS, sources);
				shadowMaps = new Texture2D[n_lightsteps][];
				List<LightSource> tmpSources = new List<LightSource>();
				for (int frame = 0; frame < n_lightsteps; frame++) {
					tmpSources.Clear();
					foreach (LightSource s in sources) {
						LightSource light = new LightSource(s.pos + Vector2.UnitX * frame * shadowMapTileS / 32f, s.radius, s.decay, s.color, s.id, s.character);
						tmpSources.Add(light);
					}
					shadowMaps[frame] = LightMapGenerator.FillShadowVol(tmpSources, shadowMapTileS, Globals.AutolightSettings.darknessColor).ToArray();
				}
			}
		}

		/// <summary>
		/// Moving events with a movement type are re-rendered once from their current screen
		/// position into their existing target, and that one texture is stored for every step.
		/// Variable-driven sources flagged changed get every step rebuilt, their old textures
		/// disposed, and raise refresh.
		/// </summary>
		internal void UpdateLightSubTextures() {
			if (sources != null) {
				for (int idSource = 0; idSource < sources.Count; idSource++) {
					LightSource source = sources[idSource];
					if ((source.character as Game_Event).move_type != 0 && source.character.moving) {
						LightSource changedSource = new LightSource(new Vector2(source.character.screen_x + Globals.game_map.display_x / 8, source.character.screen_y - miniRectangleSize + Globals.game_map.display_y / 8), source.radius, source.decay, source.color, source.variable, source.id, source.character);
						Texture2D txt = LightMapGenerator.FillShadowVol(changedSource, shadowMapTileS, Globals.AutolightSettings.darknessColor, shadowMaps[0][source.id] as RenderTarget2D);
						for (int frame = 0; frame < n_lightsteps; frame++) {
							shadowMaps[frame][source.id] = txt;
						}
						sources[idSource] = changedSource;
					}
					if (source.variable >= 0 && source.changed) {
						for (int frame = 0; frame < n_lightsteps; frame++) {
							LightSource changedSource = new LightSource(source.pos + Vector2.UnitX * frame * shadowMapTileS / 32f, source.radius, source.decay, source.color, source.variable, source.id, source.character);
							MC.Dispose(shadowMaps[frame][source.id]);
							shadowMaps[frame][source.id] = LightMapGenerator.FillShadowVol(changedSource, shadowMapTileS, Globals.AutolightSettings.darknessColor);
							if (frame == 0) {
								sources[idSource] = changedSource;
							}
						}
						refresh = true;
					}
				}
			}
		}

		/// <summary>
		/// Replaces the player's light with a fresh texture: a radius-3 linear light at the
		/// character's tile position in pixels; the previous texture is disposed first.
		/// </summary>
		internal void UpdateCharacterLightMapSubTexture(Sprite_Character character) {
			List<LightSource> tmp = new List<LightSource>() { new LightSource(character.GlobalPos * shadowMapTileS, 3f, DecayMode.Linear, Globals.AutolightSettings.lightColor, 0, Globals.game_player) };
			if (characterLightMap != null) {
				MC.Dispose(characterLightMap);
			}
			characterLightMap = LightMapGenerator.FillShadowVol(tmp, shadowMapTileS, Globals.AutolightSettings.darknessColor)[0]; 
		}

		/// <summary>
		/// Turns each event whose name starts with SOURCE into a light centred on its tile, reading
		/// space-separated tokens: decay word, then a range or VAR and a variable index, then a
		/// colour token starting with {. Example: "SOURCE LINEAR VAR 12" gives linear decay,
		/// varIndex 12 and range game_variables[12] / 32. Unknown decay words keep Linear; a
		/// non-numeric range or index makes Int32.Parse throw.
		/// </summary>
		private static void GenerateSources(List<Sprite_Character> chars, int shadowMapTileS, List<LightSource> sources) {
			List<Game_Event> evs = Globals.game_set.events.Values.ToList();
			foreach (Game_Event chr in evs) {
				if (chr.eve.name.StartsWith("SOURCE")) {
					string[] splitName = chr.eve.name.Split(' ');
					DecayMode decayType = DecayMode.Linear;
					int nameIdx = 1;
					if (splitName.Length > nameIdx) {
						if (splitName[nameIdx] == "LINEAR") {
							decayType = DecayMode.Linear;
						}
						else if (splitName[nameIdx] == "COSINE") {
							decayType = DecayMode.Cosine;
						}
						else if (splitName[nameIdx] == "EXPONENTIAL") {
							decayType = DecayMode.Exponential;
						}
						else if (splitName[nameIdx] == "BUBBLE") {
							decayType = DecayMode.Bubble;
						}
					}

					float lightRange = 5f;
					int varIndex = -1;
					nameIdx++;
					if (splitName.Length > nameIdx) {
						if (splitName[nameIdx] == "VAR") {
							nameIdx++;
							varIndex = Int32.Parse(splitName[nameIdx]);
							lightRange = (Globals.game_variables[varIndex] / 32.0f);
						}
						else {
							lightRange = Int32.Parse(splitName[nameIdx]);
						}
					}
					nameIdx++;
					Color lightColor = Globals.AutolightSettings.lightColor;
					if (splitName.Length > nameIdx && splitName[nameIdx].StartsWith("{")) {
						lightColor = Ext_Generic.Parse(lightColor, splitName[nameIdx]);
					}

					// The id is the light's position in sources, which is also its index in each
					// shadowMaps step.
					int sourceId = sources.Count;
					sources.Add(new LightSource(new Vector2(chr.x + .5f, chr.y + .5f) * shadowMapTileS, lightRange, decayType, lightColor, varIndex, sourceId, chr));
				}
			}
		}

		/// <summary>
		/// Marks blocking cells, merges runs of them into wall segments in pixels, then removes
		/// segments contained in others. AUTO marks A4 cells from the bands at firstTileA4, +768
		/// and lastTileA4 (the three-tall ones) and leaves the others unmarked; both modes mark
		/// cells of events named OBSTACLE.
		/// </summary>
		public void GenerateObstacles(int shadowMapTileS) {
			LightMapGenerator.obstacles.Clear();
			// passability support
			bool[,] processed = new bool[map_data.sizex, map_data.sizey];
			switch(Globals.AutolightSettings.obstacles) {
				case ObstacleGenMode.OFF:
					return;
				case ObstacleGenMode.AUTO:
					for (int i = 0; i < map_data.sizex; ++i) {
						for (int j = 0; j < map_data.sizey; ++j) {
							processed[i, j] = false;
							short tile_black = map_data[i, j, 0];
							if (tile_black >= firstTileA4) {
								if (tile_black >= lastTileA4 + 384) {
									processed[i, j] = false;
								}
								else
								if (tile_black >= lastTileA4) {
									processed[i, j] = true;
								}
								else if (tile_black >= firstTileA4 + 768 + 384) {
									processed[i, j] = false;
								}
								else if (tile_black >= firstTileA4 + 768) {
									processed[i, j] = true;
								}
								else if (tile_black >= firstTileA4 + 384) {
									processed[i, j] = false;
								}
								else if (tile_black >= firstTileA4) {
									processed[i, j] = true;
								}
							}
							// Wall Detection
							foreach (Game_Event ev in Globals.game_set.events.Values) {
								if (ev.eve.name == "OBSTACLE") {
									processed[ev.x, ev.y] = true;	
								}
							}
						}
					}
					break;
				case ObstacleGenMode.EVENTNAME:
					for (int i = 0; i < map_data.sizex; ++i) {
						for (int j = 0; j < map_data.sizey; ++j) {
							processed[i, j] = false;
						}
					}
					foreach (Game_Event ev in Globals.game_set.events.Values) {
						if (ev.eve.name == "OBSTACLE") {
							processed[ev.x, ev.y] = true;	
						}
					}
					break;
			}
			int lenght;
			int next;
			// Each marked cell starts a horizontal run (cells to the right are consumed) giving
			// top, bottom and right edges, then a vertical run down giving left, right and bottom
			// edges. Example: cells (2,5) and (3,5) give a top edge (2,5)-(4,5), bottom
			// (2,6)-(4,6) and right (4,5)-(4,6), times 32.
			for (int i = 0; i < map_data.sizex; ++i) {
				for (int j = 0; j < map_data.sizey; ++j) {
					if (processed[i, j]) {
						lenght = 1;
						//horizontal
						next = i + 1;
						while (next < map_data.sizex && processed[next, j]) {
							lenght++;
							processed[next++, j] = false;
						}
						LightMapGenerator.obstacles.Add(new Segment(new Vector2(i, j) * shadowMapTileS, new Vector2(i + lenght, j) * shadowMapTileS));
						LightMapGenerator.obstacles.Add(new Segment(new Vector2(i, j + 1) * shadowMapTileS, new Vector2(i + lenght, j + 1) * shadowMapTileS));
						LightMapGenerator.obstacles.Add(new Segment(new Vector2(i + lenght, j) * shadowMapTileS, new Vector2(i + lenght, j + 1) * shadowMapTileS));

						//vertical
						lenght = 1;
						next = j + 1;
						while (next < map_data.sizey && processed[i, next]) {
							lenght++;
							processed[i, next++] = false;
						}
						LightMapGenerator.obstacles.Add(new Segment(new Vector2(i, j) * shadowMapTileS, new Vector2(i, j + lenght) * shadowMapTileS));
						LightMapGenerator.obstacles.Add(new Segment(new Vector2(i + 1, j) * shadowMapTileS, new Vector2(i + 1, j + lenght) * shadowMapTileS));
						LightMapGenerator.obstacles.Add(new Segment(new Vector2(i, j + lenght) * shadowMapTileS, new Vector2(i + 1, j + lenght) * shadowMapTileS));
					}
				}
			}

			// Drops every segment that another one contains; j steps back after a removal so the
			// item moved into that slot is checked, and the method returns once removals leave i
			// past the end.
			for (int i = 0; i < LightMapGenerator.obstacles.Count; ++i) {
				for (int j = 0; j < LightMapGenerator.obstacles.Count; ++j) {
					if (j != i) {
						if (LightMapGenerator.obstacles[i].contains(LightMapGenerator.obstacles[j])) {
							LightMapGenerator.obstacles.RemoveAt(j);
							--j;
						}
					}
					if (i >= LightMapGenerator.obstacles.Count) {
						return;
					}
				}
			}
		}

		/// <summary>
		/// Composites the light target for this frame: clear to the darkness colour, then add each
		/// source's shadow map centred on its position minus the camera, using the step picked from
		/// steppingTilesTime. Looping maps also draw copies one map width and/or height away so
		/// lights near the seam show on both sides. It finishes by publishing LightMap and
		/// returning to the default target with alpha blending.
		/// </summary>
		public void CreateLightMapTex(Sprite_Character player) {
            if(Constants.EnabledFeatures.HasFlag(Features.LIGHT_EFFECTS) && shadowMaps != null) {
                refresh = false;
                ooPos = oPos;
                Globals.Graphics.SetRenderTarget(lightmap_rt);
                Globals.Device.Clear(ClearOptions.Target, Globals.AutolightSettings.darknessColor, 1, 0);
                Globals.SpriteBatch.Begin(SpriteSortMode.Deferred, GraphicStates.lightMapAdd);
                // With three steps the step sequence is 0, 1, 2, 1; the clamp keeps it inside
                // shadowMaps when n_lightsteps is smaller.
                int frame = Math.Min(steppingTilesTime, n_lightsteps - 1);
                Vector2 stepOffset = Vector2.UnitX * frame * shadowMapTileS / 32f;
                for (int l = 0; l < shadowMaps[frame].Length; ++l) { // light from events and character
                    Vector2 draw_loc = new Vector2(-oPos.X / (float)lightMapScale, -oPos.Y / (float)lightMapScale) + sources[l].pos / lightMapScale + stepOffset;
                    float scale1 = 1f / lightMapScale;
                    Globals.SpriteBatch.Draw(shadowMaps[frame][l], draw_loc, null, Color.White, 0, Vector2.One * shadowMaps[frame][l].Width / 2, scale1, SpriteEffects.None, 0.95f);
                    if (Globals.game_map.loop_horizontal && Globals.game_map.loop_vertical) {
						Globals.SpriteBatch.Draw(shadowMaps[frame][l], new Vector2(Globals.game_map.width * shadowMapTileS, Globals.game_map.height * shadowMapTileS) + draw_loc, null, Color.White, 0, Vector2.One * shadowMaps[frame][l].Width / 2, 1f, SpriteEffects.None, 0.95f);
                    }
                    if (Globals.game_map.loop_horizontal) {
						Globals.SpriteBatch.Draw(shadowMaps[frame][l], new Vector2(Globals.game_map.width * shadowMapTileS, 0) + draw_loc, null, Color.White, 0, Vector2.One * shadowMaps[frame][l].Width / 2, 1f, SpriteEffects.None, 0.95f);
					}
					if (Globals.game_map.loop_vertical) {
						Globals.SpriteBatch.Draw(shadowMaps[frame][l], new Vector2(0, Globals.game_map.height * shadowMapTileS) + draw_loc, null, Color.White, 0, Vector2.One * shadowMaps[frame][l].Width / 2, 1f, SpriteEffects.None, 0.95f);
					}
                }
                // characterLightMap must already exist from UpdateCharacterLightMapSubTexture
                // whenever a player is passed.
                if(player != null)
                    Globals.SpriteBatch.Draw(characterLightMap, new Vector2(-oPos.X, -oPos.Y) + player.GlobalPos * shadowMapTileS, null, Color.White, 0, Vector2.One * characterLightMap.Width / 2, 1f, SpriteEffects.None, 0.95f);
                Globals.SpriteBatch.End();
                LightMap = lightmap_rt;
                Globals.Graphics.SetRenderTarget(null);
                Globals.Device.BlendState = BlendState.AlphaBlend;
            }
		}

		internal void CreateMapPicture() {
		}

		internal void CreateMiniMap() {
			minimap = new Sprite_Minimap();
		}

		/// <summary>
		/// Switches the running batch to multiply blending so the light map darkens what is already
		/// drawn, follows screen shake, then returns to alpha blending.
		/// </summary>
		internal void DrawLight() {
			if (Constants.EnabledFeatures.HasFlag(Features.LIGHT_EFFECTS)) {
				if (LightMap != null) {
					Globals.SpriteBatchContinue(SpriteSortMode.FrontToBack, GraphicStates.blendMult);
					Globals.SpriteBatch.Draw(LightMap, Vector2.UnitX * Globals.game_set.screen.shake, null, Color.White, 0, Vector2.Zero, lightMapScale, SpriteEffects.None, 0.95f);
					Globals.SpriteBatchContinue(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
				}
			}
		}

        //if we already have the given tileset then just update it
		internal static void SetBitmap(int p, Texture2D texture2D) {
			// Replacing a different live texture releases the old one from the cache by its Name;
			// passing the same texture again changes nothing.
			if (bitmaps[p] == null || bitmaps[p].IsDisposed) {
				bitmaps[p] = texture2D;
			}else{
				if (bitmaps[p] != texture2D) {
					Cache.ReleaseSystem(bitmaps[p].Name);
					bitmaps[p] = texture2D;
				}
			}
		}

		/// <summary>
		/// Disposes every static render target and nulls it so pre_draw and the constructor build
		/// new ones; it does not reset an instance's lastI and lastJ.
		/// </summary>
		internal static void InvalidateRTs() {
			if (MaxiTiles != null) {
				foreach (Tile tile in MaxiTiles) {
					tile.Dispose();
				}
			}
			MaxiTiles = null;
			if (preRenderedTargets != null) {
				preRenderedTargets.Dispose();
			}
			preRenderedTargets = null;
			if (lightmap_rt != null) {
				lightmap_rt.Dispose();
			}
			lightmap_rt = null;
			LightMapGenerator.baseLight = null;
		}

		/// <summary>
		/// One cached render: a texture per animation frame, the sub-rectangle actually drawn, the
		/// draw depth, and flags for animation and emptiness.
		/// </summary>
		private class Tile {
			public    Texture2D[] sourceTex;
			public    Rectangle         bounds;
			public    float             layer;
			public    bool              animated;
			public    bool              isEmpty;

			public Tile(Texture2D[] textures, Rectangle bounds, float layer, bool animated) {
				sourceTex = textures;
				this.bounds = bounds;
				this.layer = layer;
				this.animated = animated;
			}

			/// <summary>
			/// MemberwiseClone copies shallowly, so the clone shares the same texture array.
			/// </summary>
			internal Tile Clone() {
				return (Tile)MemberwiseClone();
			}

			/// <summary>
			/// Disposes every frame texture and drops the array, so the Tile cannot be drawn or
			/// rendered into again.
			/// </summary>
			internal void Dispose() {
				foreach (Texture2D txt in sourceTex) {
					MC.Dispose(txt);
				}
				sourceTex = null;
			}
		}
	}
}
