/*
 * Static extension and utility methods for parsing bracketed strings and Vector3 text, shuffling
 * index ranges, base64 and MD5 conversion, polygon area and centre, mesh extents and texture
 * scaling. Decimal text is parsed and printed with the invariant culture, so ToStr and ToVector3
 * round-trip on any device locale. On Windows it can also move the system cursor through a user32
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Globalization;


/// <summary>
/// 扩展方法
/// </summary>
public static class UnityHelper
{
    /// <summary>
    /// Win32 cursor mover whose y axis counts down from the top of the screen, which
    /// SetCursorPosition converts for.
    /// </summary>
    [DllImport("user32.dll")]
    private extern static int SetCursorPos(int x, int y);

    /// <summary>
    /// 将字符串转换为数组
    /// 例如"[9,18,35,52]"
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string[] ToStringArray(this string info)
    {
        // ["ab","cd"] loses its brackets, its quotes become %, each %,% marks a separator, and the
        // split gives ab and cd; a comma inside quotes stays in its item.
        info = info.Replace("[", string.Empty).Replace("]", string.Empty).Replace('"', '%').Replace("%,%", "@").Replace("%", string.Empty);
        return info.Split('@');
    }

    /// <summary>
    /// 将合同中DataList的字符串转为数组
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string[] ToObjectList(this string info)
    {
        // [{a},{b}] loses its brackets, each "}," becomes %, and the split gives "{a" and "{b}".
        // Every piece but the last loses its closing brace, and brackets inside objects are
        // removed too.
        info = info.Replace("[", string.Empty).Replace("]", string.Empty).Replace("},", "%");
        return info.Split('%');
    }

    /// <summary>
    /// Returns each integer from minValue to maxValue - 1 once, in random order, e.g. 3 and 6 give
    /// a shuffle of 3, 4 and 5.
    /// </summary>
    public static int[] GetIndexRandomNum(int minValue,int maxValue)
    {
        System.Random r = new System.Random();

        int tempValue = Mathf.Abs(maxValue - minValue);
        int length = tempValue;

        int[] tempArray = new int[tempValue];
        int[] arr = new int[tempValue];

        int j = 0;
        for (int i = minValue; i < maxValue; i++)
        {
            tempArray[j] = i;
            j++;
        }
        for (int i = 0; i < tempValue; i++)
        {
            // Draws from the first length slots, then moves the last live value into the drawn
            // slot and shrinks the range, so no value repeats.
            int pick = r.Next(0, length);
            arr[i] = tempArray[pick];
            tempArray[pick] = tempArray[length - 1];
            length--;
        }
        return arr;
    }

    /// <summary>
    /// 字符串转化为Int32
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static int ToInt32(this string info)
    {
        // A null string gives 0; text that is not an integer throws FormatException.
        return System.Convert.ToInt32(info);
    }
    
    /// <summary>
    /// 字符串转化为float
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static float ToFloat(this string info)
    {
        // Config numbers use a decimal point whatever the device's culture.
        return float.Parse(info, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 根据字典中的KeyValuePair<Tkey,TValue>类型来选择销毁方式
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    public static void ClearAllGameObject<Tkey, Tvalue>(this Dictionary<Tkey, Tvalue> dict)
    {
        if (dict.Count == 0)
            return;

        var v = dict.First();
        // Only the first value's type is checked; when it is a MonoBehaviour, each value's
        // GameObject is destroyed, otherwise the values are just dropped.
        if (v.Value is MonoBehaviour)
        {
            foreach (var kv in dict)
            {
                var mono = kv.Value as MonoBehaviour;
                if (mono.gameObject != null)
                    GameObject.Destroy(mono.gameObject);
            }
        }
        dict.Clear();
    }
    
    /// <summary>
    /// Texture2D转base64字符串 （主要用于截屏）
    /// </summary>
    /// <param name="texture"></param>
    /// <returns></returns>
    public static string Texture2DToBase64(Texture2D texture)
    {
        // JPG keeps no alpha channel, so transparency does not survive the round trip.
        byte[] bytes = texture.EncodeToJPG();
        return Convert.ToBase64String(bytes);
    }


    /// <summary>
    /// base64字符串转Texture2D（主要用于截屏）
    /// </summary>
    /// <param name="base64"></param>
    /// <returns></returns>
    public static Texture2D Base64ToTexture(string base64,int width,int height)
    {
        byte[] textureByte = Convert.FromBase64String(base64);
        Texture2D texture = new Texture2D(width, height); //根据实际情况设置高宽
        // LoadImage resizes the texture to the decoded image, so width and height only size the
        // placeholder.
        texture.LoadImage(textureByte);
        return texture;
    }


    /// <summary>
    /// 字典封装，简化了判断是否存在key的过程
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static Tvalue TryGet<Tkey, Tvalue>(this Dictionary<Tkey, Tvalue> dict, Tkey key)
    {
        // A missing key yields the type's default, e.g. null for a Sprite, instead of throwing.
        Tvalue value;
        dict.TryGetValue(key, out value);
        return value;
    }

    public static RectTransform rectTransform(this Component c)
    {
        // Null when the component's transform is a plain Transform.
        return c.transform as RectTransform;
    }

    public static List<Vector3> ToV3List(string[] strs)
    {
        var list = new List<Vector3>();
        for (int i = 0,len=strs.Length; i < len; i++)
        {
            // Malformed entries come back as Vector3.zero, so the list matches strs in length.
            list.Add(ToVector3(strs[i]));
        }
        return list;
    }

    public static string ToStr(this Vector3 v3)
    {
        // Joined with commas in the format ToVector3 splits on, e.g. (1.5,2,3) gives "1.5,2,3".
        // The invariant culture keeps the decimal point, so no other comma appears.
        return v3.x.ToString(CultureInfo.InvariantCulture) + "," + v3.y.ToString(CultureInfo.InvariantCulture) + "," + v3.z.ToString(CultureInfo.InvariantCulture);
    }

    public static Vector3 ToVector3(this string str)
    {
        var strs = str.Split(',');
        // Anything but exactly three comma-separated parts is logged and yields zero; a part that
        // is not a number throws.
        if(strs.Length!=3)
        {
            Debug.Log("解析坐标失败:" + str);
            return Vector3.zero;
        }

        Vector3 vector3 = new Vector3();
        vector3.x = (float)Convert.ToDouble(strs[0], CultureInfo.InvariantCulture);
        vector3.y = (float)Convert.ToDouble(strs[1], CultureInfo.InvariantCulture);
        vector3.z = (float)Convert.ToDouble(strs[2], CultureInfo.InvariantCulture);
        return vector3;
    }

    

    /// <summary>
    /// 设置鼠标指针位置
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public static void SetCursorPosition(int x, int y)
    {
        // Flips y, e.g. y 100 on a 1080-pixel-high screen becomes 980.
        SetCursorPos(x, Screen.height - y);
    }

    public static string[] Vectro3ToCoordinate(Vector3 v3)
    {
        // For z 200, 4200 / 600 truncates to 7 and 4200 % 60 is 0, giving 35°07′00.00″; the same
        // steps on x give the longitude.
        int latMinutes = (int)((4000 + v3.z) / 600);
        float latSeconds = (4000 + v3.z) % 60;
        int lonMinutes = (int)((4000 + v3.x) / 600);
        float lonSeconds = (4000 + v3.x) % 60;
        string latitude = "35°" + latMinutes.ToString().PadLeft(2, '0') + "′" + latSeconds.ToString("f2").PadLeft(5, '0') + "″";
        string longitude = "102°" + lonMinutes.ToString().PadLeft(2, '0') + "′" + lonSeconds.ToString("f2").PadLeft(5, '0') + "″";

        // y is truncated before the add, e.g. 12.7 gives "3012".
        string altitude = ((int)v3.y + 3000).ToString();

        return new[] { latitude, longitude, altitude };
    }



    public static float CalculateArea(List<Vector3> points)
    {
        float area = 0;
        for (int i = 0; i < points.Count; i++)
        {
            // Shoelace sum over x and z, wrapping from the last point to the first, with y
            // ignored. The unit square (0,0),(1,0),(1,1),(0,1) sums to 2, giving area 1. Abs makes
            // either winding order positive, and fewer than three points give 0.
            area += points[i].x * points[(i + 1) % points.Count].z - points[(i + 1) % points.Count].x * points[i].z;
        }
        return Mathf.Abs(0.5f * area);
    }

    public static Vector3 getCenterOfGravityPoint(List<Vector3> mPoints)
    {
        Vector3 centerOfGravity = Vector3.zero;

        for (int i = 0; i < mPoints.Count; i++)
        {
            centerOfGravity = centerOfGravity + mPoints[i];
        }

        // The plain average of the points rather than the area centroid; an empty list divides by
        // zero and gives NaN components.
        return centerOfGravity / mPoints.Count;
    }



    /// <summary>
    /// 对字符串进行MD5哈希运算
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string Md5Sum(string input)
    {
        MD5 md5 = MD5.Create();
        // Encoding.ASCII turns non-ASCII characters into '?' before hashing; the result is 32
        // uppercase hex digits.
        byte[] inputBytes = Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// 得到并且计算图纸的大小
    /// </summary>
    public static float GetMeshSize(Transform tf, out Vector3 startpos, out Vector3 endpos, out Vector3 angleH, out Vector3 angleV)
    {
        // Needs a MeshFilter whose mesh has vertices, since First and Last throw on an empty
        // array.
        Mesh tempMesh = tf.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] tempArr = tempMesh.vertices;

        // hy and hs are the vertices with the lowest and highest local x, zs and zy those with the
        // lowest and highest local z, all taken into world space.
        tempArr = tempArr.OrderBy(a => a.x).ToArray();
        Vector3 hy = tf.TransformPoint(tempArr.First());
        Vector3 hs = tf.TransformPoint(tempArr.Last());

        tempArr = tempArr.OrderBy(a => a.z).ToArray();
        Vector3 zs = tf.TransformPoint(tempArr.First());
        Vector3 zy = tf.TransformPoint(tempArr.Last());

        //高   
        Vector3 vectorGaoY = (hs + zy) / 2;
        Vector3 vectorGaoZ = (hy + zs) / 2;
        // The returned size is the distance between the midpoint of the two maxima and the
        // midpoint of the two minima.
        float height = Vector3.Distance(vectorGaoY, vectorGaoZ);
        //宽  
        angleV = (zs - hy).normalized;
        // y is zeroed after normalizing, so angleV is horizontal but may be shorter than 1.
        angleV.y = 0;
        angleH = (hs - zs).normalized;

        // startpos and endpos lie height/2 either side of the transform's position along angleH.
        startpos = -angleH * height / 2 + tf.position;
        endpos = angleH * height / 2 + tf.position;

        return height;
    }

    /// <summary>
    /// 取整
    /// </summary>
    public static int GetMultiple(float a, float b)
    {
        int multiple = 0;
        // Rounds a/b up to a whole count, e.g. 10 and 3 give 4 while 9 and 3 give 3.
        if (a % b == 0)
        {
            multiple = (int)(a / b);
        }
        else
        {
            multiple = (int)(a / b) + 1;
        }
        return multiple;
    }


    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);

        for (int i = 0; i < result.height; ++i)
        {
            for (int j = 0; j < result.width; ++j)
            {
                // GetPixelBilinear needs a readable source; the sample coordinates run from 0 up
                // to just under 1.
                Color newColor = source.GetPixelBilinear((float)j / (float)result.width, (float)i / (float)result.height);
                result.SetPixel(j, i, newColor);
            }
        }

        // Apply uploads the written pixels to the GPU.
        result.Apply();
        return result;
    }
}
