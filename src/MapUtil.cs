/*
 * Converts between isometric grid indices and local map positions, and tests points against
 * polygons. Every conversion reads the mutable static ZERO_POSITION, so SetZeroPosition must match
 * the loaded map size before any positions are computed.
 */
using System;
using UnityEngine;

[Serializable]
public class MapUtil
{
    public const float Z_RATE = 0.2f;
    public MapUtil()
    {
    }

    [Serializable]
    public enum MapSize
    {
        SIZE_20x20,
        SIZE_30x30
    }

    public static readonly Vector2 ZERO_POSITION_20x20 = new Vector2(320f, -72.6f);
    public static readonly Vector2 ZERO_POSITION_30x30 = new Vector2(576f, -72.6f);
    public static Vector2 ZERO_POSITION = ZERO_POSITION_20x20;
    public static readonly Vector2 ONE_BLOCK = new Vector2(17.5f, -8.75f);
    public static void SetZeroPosition(MapSize s)
    {
        if (s == MapSize.SIZE_20x20)
        {
            ZERO_POSITION = ZERO_POSITION_20x20;
        }
        else
        {
            ZERO_POSITION = ZERO_POSITION_30x30;
        }
    }

    /// <summary>
    /// Each step in iX moves right and down, and each step in iY moves left and down. On the 20x20
    /// map, (1,0) gives (337.5, -81.35) and (0,1) gives (302.5, -81.35).
    /// </summary>
    public static Vector2 IndexToPosition(int iX, int iY)
    {
        float x = ZERO_POSITION.x + ONE_BLOCK.x * (iX - iY);
        float y = ZERO_POSITION.y + ONE_BLOCK.y * (iX + iY);
        return new Vector2(x, y);
    }

    public static Vector2 IndexToPosition(float iX, float iY)
    {
        float x = ZERO_POSITION.x + ONE_BLOCK.x * (iX - iY);
        float y = ZERO_POSITION.y + ONE_BLOCK.y * (iX + iY);
        return new Vector2(x, y);
    }

    public static Vector2 IndexToPosition(Vector2 indexPos)
    {
        return IndexToPosition(indexPos.x, indexPos.y);
    }

    public static Vector3 IndexToPosition3D(int iX, int iY)
    {
        Vector2 pos = IndexToPosition(iX, iY);
        // Depth follows screen height: y of -81.35 gives z of -16.27, so lower tiles get a smaller
        // z.
        return new Vector3(pos.x, pos.y, pos.y * Z_RATE);
    }

    public static Vector3 IndexToPosition3D(float iX, float iY)
    {
        Vector2 pos = IndexToPosition(iX, iY);
        return new Vector3(pos.x, pos.y, pos.y * Z_RATE);
    }

    public static Vector3 IndexToPosition3D(Vector2 indexPos)
    {
        return IndexToPosition3D(indexPos.x, indexPos.y);
    }

    public static Vector2 PositionToIndex(float x, float y)
    {
        return PositionToIndex(new Vector2(x, y));
    }

    /// <summary>
    /// Exact inverse of IndexToPosition: (337.5, -81.35) gives diff (17.5, -8.75), so both ratios
    /// are 1, and x = (1+1)/2 = 1 and y = (1-1)/2 = 0. The result keeps fractions, so callers round
    /// it if they need a tile.
    /// </summary>
    public static Vector2 PositionToIndex(Vector2 localPos)
    {
        Vector2 diff = localPos - ZERO_POSITION;
        float x = (diff.y / ONE_BLOCK.y + diff.x / ONE_BLOCK.x) * 0.5f;
            float y = (diff.y / ONE_BLOCK.y - diff.x / ONE_BLOCK.x) * 0.5f;
        return new Vector2(x, y);
    }

    public static Vector2 IndexRateToPosition(Vector2[] indexArr, float rate)
    {
        float x = 0f;
        float y = 0f;
        return new Vector2(x, y);
    }

    /// <summary>
    /// The Vector3 local point drops its z when passed to PositionToIndex.
    /// </summary>
    public static Vector2 MousePointToIndex(Transform map)
    {
        Vector3 worldSpacePos = ToughToMouseConverter.GetWorldMousePosition();
        Vector3 localPos = map.InverseTransformPoint(worldSpacePos);
        return PositionToIndex(localPos);
    }

    public static Vector2 MousePointToIndex(Transform map, Vector3 mousePosition)
    {
        Vector3 localPos = map.InverseTransformPoint(mousePosition);
        return PositionToIndex(localPos);
    }

    /**
	 *@brief ポリゴン内に座標があるか調べる。
	 * 返り値 : true:内 false:外
     **/
    public static bool ContainsPoint(Vector2[] polyPoints, Vector2 p)
    {
			
        // Even-odd ray cast toward -x: each edge that crosses the point's height to its right
        // flips inside. The half-open y test stops a shared vertex from counting twice and
        // guarantees the division never has equal y values. An empty array returns false.
        int j = polyPoints.Length - 1;
        bool inside = false;
        for (int i = 0; i < polyPoints.Length; j = i++)
        {
            if (((polyPoints[i].y <= p.y) && (p.y < polyPoints[j].y)) || ((polyPoints[j].y <= p.y) && (p.y < polyPoints[i].y)))
            {
                if (p.x < (polyPoints[j].x - polyPoints[i].x) * (p.y - polyPoints[i].y) / (polyPoints[j].y - polyPoints[i].y) + polyPoints[i].x)
                {
                    inside = !inside;
                }
            }
        }
        return inside;
    }
}
