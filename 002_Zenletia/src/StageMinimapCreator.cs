/*
 * Draws a stage's block layout into a new 192x238 minimap texture. GetMinimap reads the first
 * layer of the grid from MapData and maps each block number to a sprite category through
 * GetBlockType. It gets that category's sprite from a lazy cache that loads from Resources, then
 * copies the sprite into the cell's pixel rectangle. Empty cells stay transparent. An optional
 * obstacle image is drawn first, so blocks overwrite it.
 */
using System.Collections.Generic;
using System.IO;
using Zenletia.Support;

using Object = UnityEngine.Object;

public class StageMinimapCreator {

    /// <summary>
    /// Sprite categories for cells; NONE marks a skipped cell and has no resource name.
    /// </summary>
    private enum MINIMAP_BLOCK_TYPE {
        NONE,
        BASIC,
        BLINK,
        DISTURB,
        KEY,
        LOCK,
        NUMBER,
        QUESTION,
        OBSTACLE,
        BOMB,
        DESTINY,
        MISSION
    }
    /// <summary>
    /// Horizontal pixel step per column; blockHeight is the vertical step per row.
    /// </summary>
    private const int blockWidth = 15;
    private const int blockHeight = 17;
    private const int floorPadding = 3;
    private const int minimapWidth = 192;
    private const int minimapHeight = 238;

    /// <summary>
    /// Resource names under BlockImages; a category absent here, such as NONE, makes
    /// GetBlockTexture return null.
    /// </summary>
    Dictionary<MINIMAP_BLOCK_TYPE, string> blockFilename = new Dictionary<MINIMAP_BLOCK_TYPE, string>() {
        { MINIMAP_BLOCK_TYPE.BASIC, "block_basic" },
        { MINIMAP_BLOCK_TYPE.BLINK, "block_blink" },
        { MINIMAP_BLOCK_TYPE.DISTURB, "block_disturb" },
        { MINIMAP_BLOCK_TYPE.KEY, "block_key" },
        { MINIMAP_BLOCK_TYPE.LOCK, "block_lock" },
        { MINIMAP_BLOCK_TYPE.NUMBER, "block_number" },
        { MINIMAP_BLOCK_TYPE.QUESTION, "block_question" },
        { MINIMAP_BLOCK_TYPE.OBSTACLE, "side_box" },
        { MINIMAP_BLOCK_TYPE.BOMB, "block_bomb" },
        { MINIMAP_BLOCK_TYPE.DESTINY, "block_machine_01" },
        { MINIMAP_BLOCK_TYPE.MISSION, "miniblock_mission" }
    };
    Dictionary<MINIMAP_BLOCK_TYPE, UnityEngine.Texture2D> blockTextures = new Dictionary<MINIMAP_BLOCK_TYPE, UnityEngine.Texture2D>();

    /// <summary>
    /// Returns null when MapData has no instance; otherwise each call allocates a fresh texture.
    /// </summary>
    public UnityEngine.Texture2D GetMinimap(int phase) {
        if (MapData.instance == null) {
            return null;
        }
        int[, ,] mapBlock = MapData.instance.GetMap();
        bool obstacle = MapData.instance.GetObstacle();
        UnityEngine.Texture2D p = new UnityEngine.Texture2D(minimapWidth, minimapHeight, UnityEngine.TextureFormat.RGBA32, false);
        // Starts fully transparent so cells without a block show nothing.
        ClearTexture(minimapWidth, minimapHeight, p);
        if(obstacle) {
            CopyTexture(0, 0, minimapWidth, minimapHeight, GetBlockTexture(MINIMAP_BLOCK_TYPE.OBSTACLE), p);
        }
        for( int i=0; i<Constant.NUM_ROW; i++) {
            // Texture y grows upward, so rows are flipped: the last row lands at y=7 and each
            // earlier row sits 17 pixels higher, putting row 0 at the top.
            int px = ((Constant.NUM_ROW - i - 1) * blockHeight) + 7;
            for( int j=0; j<Constant.NUM_COL; j++) {
                int block = mapBlock[0, i, j];
                MINIMAP_BLOCK_TYPE blockType = GetBlockType(block);
                if(blockType == MINIMAP_BLOCK_TYPE.NONE) {
                    continue;
                }
                // Column offset: j=0 gives 6 and j=2 gives 36. Note that py is passed as x and px
                // as y.
                int py = (j * blockWidth) + 6;
                UnityEngine.Texture2D t = GetBlockTexture(blockType);
                if(t != null) {
                    CopyTexture(py, px, blockWidth, blockHeight, t, p);
                }
            }
        }
        // Uploads the pixel edits; without it the SetPixels changes are not seen when drawn.
        p.Apply();
        return p;
    }

    /// <summary>
    /// A null result from Resources.Load is cached too, so a missing sprite is not looked up again.
    /// </summary>
    private UnityEngine.Texture2D GetBlockTexture(MINIMAP_BLOCK_TYPE type) {
        if(blockTextures.ContainsKey(type)) {
            return blockTextures[type];
        }
        if(blockFilename.ContainsKey(type)) {
            UnityEngine.Texture2D t = UnityEngine.Resources.Load<UnityEngine.Texture2D>(Path.Combine("BlockImages", blockFilename[type]));
            blockTextures.Add(type, t);
            return t;
        }
        return null;
    }

    /// <summary>
    /// BlockRange decides only Mission, Monster and Octopus; other types fall through to the
    /// numeric rules. For example, 5305 is outside 1..999, reaches the switch and becomes NUMBER,
    /// while 0 and 9002 give NONE.
    /// </summary>
    private MINIMAP_BLOCK_TYPE GetBlockType(int block) {
        BlockType type = BlockRange.GetBlockTypeByNo(block);
        if (type != BlockType.None) {
            if(type == BlockType.Mission || type == BlockType.Monster) {
                return MINIMAP_BLOCK_TYPE.MISSION;
            }
            if(type == BlockType.Octopus) {
                return MINIMAP_BLOCK_TYPE.BOMB;
            }
        }
        if (block > 0 && block < 1000) {
            return MINIMAP_BLOCK_TYPE.BASIC;
        }
        switch (block) {
            case 0:
            case 9002:
                return MINIMAP_BLOCK_TYPE.NONE;
            case 9001:
                return MINIMAP_BLOCK_TYPE.DISTURB;
            case 4901:
            case 4902:
            case 4903:
                return MINIMAP_BLOCK_TYPE.BOMB;
            case 5001:
            case 5002:
            case 5003:
                return MINIMAP_BLOCK_TYPE.KEY;
            case 5101:
            case 5102:
            case 5103:
                return MINIMAP_BLOCK_TYPE.LOCK;
            case 1001:
                return MINIMAP_BLOCK_TYPE.QUESTION;
            case 5301:
            case 5302:
            case 5303:
            case 5304:
            case 5305:
            case 5306:
            case 5307:
            case 5308:
            case 5309:
                return MINIMAP_BLOCK_TYPE.NUMBER;
            case 5401:
            case 5402:
                return MINIMAP_BLOCK_TYPE.DESTINY;
            case 2001:
                return MINIMAP_BLOCK_TYPE.BLINK;
            // Unlisted numbers, negatives included, draw as BASIC.
            default:
                return MINIMAP_BLOCK_TYPE.BASIC;
        }
    }

    /// <summary>
    /// The array must cover the whole texture, so width and height must match its size.
    /// </summary>
    private void ClearTexture(int width, int height, UnityEngine.Texture2D src) {
        int count = width * height;
        UnityEngine.Color32[] pixels = new UnityEngine.Color32[count];
        for (int q = 0; q < count; q++) {
            pixels[q] = UnityEngine.Color.clear;
        }
        src.SetPixels32(pixels);
    }

    /// <summary>
    /// Reads from src's bottom-left corner, so src must be readable and at least width by height;
    /// SetPixels replaces dst pixels instead of blending.
    /// </summary>
    private void CopyTexture(int x, int y, int width, int height, UnityEngine.Texture2D src, UnityEngine.Texture2D dst) {
        UnityEngine.Color[] color = src.GetPixels(0, 0, width, height);
        dst.SetPixels(x, y, width, height, color);
    }
}
