/*
 * Static extension helpers shared across the game: transform and vector math, random picks from
 * sequences, number, ordinal and time formatting, color and mesh tinting, camera visibility, 2D
 * explosion forces and currency symbol lookup. Most methods stand alone. Others forward to a
 * sibling: the Ray overloads call the origin-and-direction versions, and ChangeMeshColor turns
 * Color32 or packed uint codes into a Color before writing vertex colors. The random helpers draw
 * from UnityEngine.Random, so results follow its global seed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
    public static class Extensions
    {
        #region TRANSFORM EXTENSIONS
        /// <summary>
        /// Sets only the X component of a transform's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="x"></param>
        public static void SetX(this Transform transform, float x)
        {
            // Transform.position hands back a copy of the Vector3, so the edited copy has to be
            // assigned back; changing pos.x alone would leave the transform where it was. The
            // other setters below follow the same read, edit and write order.
            var pos = transform.position;
            pos.x = x;
            transform.position = pos;
        }

        /// <summary>
        /// Sets only the Y component of a transform's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="y"></param>
        public static void SetY(this Transform transform, float y)
        {
            var pos = transform.position;
            pos.y = y;
            transform.position = pos;
        }

        /// <summary>
        /// Sets only the Z component of a transform's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="z"></param>
        public static void SetZ(this Transform transform, float z)
        {
            var pos = transform.position;
            pos.z = z;
            transform.position = pos;
        }

        /// <summary>
        /// Sets only the X Y component of a transform's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="xy"></param>
        public static void SetXY(this Transform transform, Vector2 xy)
        {
            transform.SetXY(xy.x, xy.y);
        }

        /// <summary>
        /// Sets only the X Y component of a transform's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void SetXY(this Transform transform, float x, float y)
        {
            var pos = transform.position;
            pos.x = x;
            pos.y = y;
            transform.position = pos;
        }

        /// <summary>
        /// Sets only the X Z component of a transform's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="xz"></param>
        public static void SetXZ(this Transform transform, Vector2 xz)
        {
            // The Vector2's y goes into world z, so a value taken with xz() can be passed straight
            // back; for example (3, 7) on a transform at (1, 2, 5) gives (3, 2, 7).
            transform.SetXZ(xz.x, xz.y);
        }

        /// <summary>
        /// Sets only the X Z component of a transform's position
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="x"></param>
        /// <param name="z"></param>
        public static void SetXZ(this Transform transform, float x, float z)
        {
            var pos = transform.position;
            pos.x = x;
            pos.z = z;
            transform.position = pos;
        }

        public static Pose Pose(this Transform transform)
        {
            return new Pose(transform.position, transform.rotation);
        }

        public static Pose LocalPose(this Transform transform)
        {
            return new Pose(transform.localPosition, transform.localRotation);
        }
        
        
        #endregion

        #region VECTOR3 EXTENSIONS
        public static Vector2 xy(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static Vector2 xz(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        public static Vector2 yz(this Vector3 v)
        {
            return new Vector2(v.y, v.z);
        }

        public static Vector3 x0z(this Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        public static bool Approximately(this Vector3 v1, Vector3 v2, float threshold)
        {
            // Compares squared distance against the squared threshold, which avoids a square root;
            // the test is strict, so a difference of (3, 4, 0) with threshold 5 gives 25 < 25,
            // which is false.
            return (v1 - v2).sqrMagnitude < threshold * threshold;
        }

        /// <summary>
        /// Floors each component by default and rounds only when willRound is set; for (-1.4, 2.5,
        /// 0.6) flooring gives (-2, 2, 0) and rounding gives (-1, 2, 1), since Mathf.RoundToInt
        /// sends .5 to the even integer.
        /// </summary>
        public static Vector3Int ToInt(this Vector3 v, bool willRound = false)
        {
            if(willRound)
            {
                return new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
            }
            else
            {
                return new Vector3Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
            }
        }

        #endregion

        #region VECTOR2
        /// <summary>
        /// Return vector3 with current vector2 as x and y component, and z component is set as 0
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector3 xy0(this Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        /// <summary>
        /// Return vector3 with current vector2 as x and z component, and y component is set as 0
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector3 x0y(this Vector2 v)
        {
            return new Vector3(v.x, 0f, v.y);
        }

        /// <summary>
        /// Returns positive or negative angle. Clockwise is negative and anticlockwise is positive
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float AngleTo(this Vector2 v1, Vector2 v2)
        {
            // Both headings come from Helper.DirectionToDegree, and their plain difference is
            // returned without wrapping, so a caller wanting a value in -180 to 180 can pass it
            // through ToAngle180.
            float v1Degree = Helper.DirectionToDegree(v1);
            float v2Degree = Helper.DirectionToDegree(v2);
            return v2Degree - v1Degree;
        }

        /// <summary>
        /// Is angle1 clockwise relative to angle2?
        /// </summary>
        /// <param name="angle1"></param>
        /// <param name="angle2"></param>
        /// <returns></returns>
        public static bool IsClockwise(this float angle1, float angle2)
        {
            // The difference is wrapped into -180 to 180 so the shorter way round decides; for
            // angle1 = 350 and angle2 = 10 the raw -340 becomes 20, giving true. A difference of
            // exactly 180 gives true and -180 gives false.
            float diff = angle2 - angle1;
            while (diff > 180) diff -= 360;
            while (diff < -180) diff += 360;
            return diff > 0;
        }

        /// <summary>
        /// Gets the shortest distance to the line
        /// </summary>
        /// <param name="v"></param>
        /// <param name="origin"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public static float DistanceToLine(this Vector3 v, Vector3 origin, Vector3 direction)
        {
            // The cross product's length equals the distance only when direction has unit length;
            // a direction of length 2 doubles the result.
            return Vector3.Cross(direction, v - origin).magnitude;
        }

        /// <summary>
        /// Gets the shortest distance to the line
        /// </summary>
        /// <param name="v"></param>
        /// <param name="ray"></param>
        /// <returns></returns>
        public static float DistanceToLine(this Vector3 v, Ray ray)
        {
            // Unity keeps Ray.direction normalized, so this overload meets the unit-length need of
            // the version above.
            return DistanceToLine(v, ray.origin, ray.direction);
        }

        /// <summary>
        /// Gets the nearest point on the line towards the specified position
        /// </summary>
        /// <param name="v"></param>
        /// <param name="origin"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public static Vector3 NearestPointOnLine(this Vector3 v, Vector3 origin, Vector3 direction)
        {
            // direction is a by-value copy, so normalizing it leaves the caller's vector alone; a
            // zero direction normalizes to zero and the result is simply origin.
            direction.Normalize();
            v = v - origin;

            // Projects the offset onto the infinite line, so dot may be negative and the point may
            // lie behind origin; v (2, 3, 0), origin zero and direction (5, 0, 0) give dot 2 and
            // point (2, 0, 0).
            float dot = Vector3.Dot(v, direction);
            return origin + direction * dot;
        }

        /// <summary>
        /// Gets the nearest point on the line towards the specified position
        /// </summary>
        /// <param name="v"></param>
        /// <param name="ray"></param>
        /// <returns></returns>
        public static Vector3 NearestPointOnLine(this Vector3 v, Ray ray)
        {
            return NearestPointOnLine(v, ray.origin, ray.direction);
        }
        
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            // Rotates about the z axis, positive degrees turning anticlockwise, so (1, 0) turned
            // by 90 comes out close to (0, 1). The Vector3 is widened to a Vector4 with w = 0 for
            // the matrix product.
            var rotMatrix = Matrix4x4.Rotate(Quaternion.Euler(0, 0, degrees));
            var circ = (Vector3)(rotMatrix * v.xy0());
            return circ.xy();
        }
        #endregion

        #region ENUM
        /// <summary>
        /// Draws up to trials items and stops at the first one not already in selectedList; if
        /// every draw hits an item in selectedList, the item from the last draw is returned.
        /// </summary>
        public static T GetRandomDistinct<T>(this IEnumerable<T> list, IEnumerable<T> selectedList, int trials = 50)
        {
            T result = default(T);
            if (!list.Any()) return result;
            
            for (int x = 0; x < trials; x++)
            {
                result = list.GetRandom();
                if (selectedList.Contains(result))
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            return result;
        }

        public static T GetRandom<T>(this IEnumerable<T> list)
        {
            return list.GetRandom(null);
        }

        /// <summary>
        /// A null predicate uses the whole sequence. Count() and ElementAt each enumerate the
        /// filtered sequence again, so the predicate reruns on each pass and the source must give
        /// the same items in the same order every time. The index spans 0 to count - 1.
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> list, Func<T, bool> predicate, int trials = 10)
        {
            IEnumerable<T> listToUse = predicate != null ? list.Where(predicate) : list;
            if (listToUse.Count() == 0) return default(T);
            
            int randIndex = UnityEngine.Random.Range(0, listToUse.Count());
            return listToUse.ElementAt(randIndex);
        }

        public static T GetRandomPriority<T>(this IEnumerable<T> list, Func<T, bool> selectPredicate, Func<T, int> priorityPredicate)
        {
            return list.Where(selectPredicate).GetRandomPriority(priorityPredicate);
        }

        /// <summary>
        /// Collects one priority per element in enumeration order, so priorities[i] belongs to the
        /// i-th item, and lets Helper.GetPriorityRandomIndex choose an index. An index outside the
        /// sequence returns default(T). The sequence is enumerated several times and must keep its
        /// order between passes.
        /// </summary>
        public static T GetRandomPriority<T>(this IEnumerable<T> list, Func<T, int> priorityPredicate)
        {
            T result = default(T);
            int[] priorities = new int[list.Count()];
            int index = 0;
            foreach(var item in list)
            {
                priorities[index] = priorityPredicate.Invoke(item);
                index++;
            }
            int randIndex = Helper.GetPriorityRandomIndex(priorities);
            if(randIndex >= 0 && randIndex < list.Count()) result = list.ElementAt(randIndex);
            return result;
        }

        public static T GetRandomOrDefault<T>(this IEnumerable<T> list, Func<T, bool> predicate)
        {
            IEnumerable<T> listToUse = predicate != null ? list.Where(predicate) : list;
            if (listToUse.Count() == 0) return default(T);

            int randIndex = UnityEngine.Random.Range(0, listToUse.Count());
            return listToUse.ElementAt(randIndex);
        }

        /// <summary>
        /// Fisher-Yates shuffle in place: walking n down from the end, each slot swaps with a
        /// random index in 0..n, itself included, because Random.Range(0, n + 1) stops before n +
        /// 1. Lists of zero or one item are left unchanged.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Each try picks a uniform index and, if the predicate rejects that item, recurses with
        /// one fewer trial. An empty sequence or trials reaching 0 returns -1. With a null
        /// predicate the first pick is kept. The default of 50 tries means at most 50 nested calls.
        /// </summary>
        public static int GetRandomIndex<T>(this IEnumerable<T> list, Func<T, bool> predicate, int trials = 50)
        {
            if (list.Count() < 1 || trials == 0) return -1;

            int randIndex = UnityEngine.Random.Range(0, list.Count());
            T item = list.ElementAt(randIndex);
            if (predicate != null)
            {
                bool isItemCorrect = predicate.Invoke(item);
                if(!isItemCorrect)
                    return GetRandomIndex(list, predicate, trials - 1);
            }
            return randIndex;
        }
        #endregion

        #region String
        /// <summary>
        /// Picks the English ordinal suffix from the last two digits: 11 to 19 always take th (112
        /// gives 112th). Otherwise the last digit picks st, nd or rd for 1, 2 or 3 (21 gives 21st,
        /// 103 gives 103rd) and th for the rest.
        /// </summary>
        public static string GetOrderText(this int index)
        {
            string strToReturn = string.Empty;
            int remainder = index % 100;

            //if exception (11-19)
            if (remainder > 10 && remainder < 20)
            {
                strToReturn = $"{index}th";
            }
            else
            {
                remainder %= 10;
                switch (remainder)
                {
                    case 1:
                        strToReturn = $"{index}st";
                        break;
                    case 2:
                        strToReturn = $"{index}nd";
                        break;
                    case 3:
                        strToReturn = $"{index}rd";
                        break;
                    default:
                        strToReturn = $"{index}th";
                        break;
                }
            }
            return strToReturn;
        }

        public static string AbbrivateNum(this float num)
        {
            var numFloor = Mathf.FloorToInt(num);
            return numFloor.AbbrivateNum();
        }

        public static string AbbrivateNum(this int num)
        {
            if (num < 1000)
            {
                return string.Empty + num;
            }

            // i counts the whole groups of 1000: for 2500 the log ratio is about 1.13, so i = 1,
            // the value shown is 2.50 and the suffix is entry i - 1 = 0 of
            // Constants.CURRENCY_ABBREVATIONS.
            int i = (int)(Mathf.Log(num) / Mathf.Log(1000));
            return string.Format("{0:0.00}{1}", num / Mathf.Pow(1000, i), Constants.CURRENCY_ABBREVATIONS.ElementAt(i - 1));
        }

        public static string AbbrivateNum(this ulong num)
        {
            if (num < 1000)
            {
                return string.Empty + num;
            }

            int i = (int)(Math.Log(num) / Math.Log(1000));
            var sText = string.Format("{0:0.00}", num / Math.Pow(1000, i));
            // With num at least 1000 the scaled value is at least 1, so the text has four or more
            // characters. Keeping four and trimming a trailing point turns 12340 into 12.34 and
            // then 12.3, and 123400 into 123.40, then 123. and then 123.
            sText = sText.Substring(0, 4).Trim(new[] { '.' });
            return string.Format("{0}{1}", sText, Constants.CURRENCY_ABBREVATIONS.ElementAt(i - 1));
        }

        public static string AbbrivateNum(this double num)
        {
            if (num < 1000)
            {
                // Below 1000 the N0 format rounds to a whole number in the current culture's
                // format, so 12.6 prints as 13; larger values go through the same four-character
                // abbreviation as the ulong version.
                return num.ToString("N0");
            }

            int i = (int)(Math.Log(num) / Math.Log(1000));
            var sText = string.Format("{0:0.00}", num / Math.Pow(1000, i));
            sText = sText.Substring(0, 4).Trim(new[] { '.' });
            return string.Format("{0}{1}", sText, Constants.CURRENCY_ABBREVATIONS.ElementAt(i - 1));
        }

        public static string ToIntString(this double num)
        {
            // The "#" custom format writes no digits for a zero value and yields an empty string,
            // which is replaced by "0"; other values are rounded to a whole number.
            string strNum = num.ToString("#");
            return string.IsNullOrWhiteSpace(strNum) ? "0" : strNum;
        }

        public static string ToIntString(this float num)
        {
            string strNum = num.ToString("#");
            return string.IsNullOrWhiteSpace(strNum) ? "0" : strNum;
        }
        #endregion
        #region INTS
        /// <summary>
        /// Splits val into distAmount random parts recursively: each step takes the average share
        /// plus or minus half of it, then recurses on the rest with one fewer part, and the last
        /// part takes whatever is left. For val 10 and 3 parts the average is 3, the first part 2
        /// to 4, say 3; then 7 over 2 gives average 3, say 4; the last part is 3.
        /// </summary>
        public static int[] Distribute(this int val, int distAmount)
        {
            if (distAmount <= 1) return new int[] { val };
            if (val < distAmount) val = distAmount;
            int[] firstArr = new int[1];
            int avg = val / distAmount;
            int variator = avg / 2;
            int randAvg = avg + UnityEngine.Random.Range(-variator, variator + 1);
            firstArr[0] = randAvg;
            val -= randAvg;

            return firstArr.AddRange(Distribute(val, distAmount - 1));
        }

        /// <summary>
        /// Returns a new array of a followed by b; neither input is modified.
        /// </summary>
        public static int[] AddRange(this int[] a, int[] b)
        {
            int[] c = new int[a.Length + b.Length];
            Array.Copy(a, c, a.Length);
            Array.ConstrainedCopy(b, 0, c, a.Length, b.Length);
            return c;
        }
        #endregion

        #region BOOLS OPERATORS
        /// <summary>
        /// Bounds are excluded unless inclusive is set: 5.Between(1, 5) is false, 5.Between(1, 5,
        /// true) is true.
        /// </summary>
        public static bool Between(this int x, int min, int max, bool inclusive = false)
        {
            if (inclusive)
            {
                return x <= max && x >= min;
            }
            else
            {
                return x < max && x > min;
            }
        }

        public static bool Between(this float x, float min, float max, bool inclusive = false)
        {
            if (inclusive)
            {
                return x <= max && x >= min;
            }
            else
            {
                return x < max && x > min;
            }
        }
        #endregion

        #region ROTATION / ANGLES
        
        /// <summary>
        /// Wraps into -180 to 180 in steps of 360, keeping both ends: 370 gives 10, -190 gives 170,
        /// and 180 stays 180.
        /// </summary>
        public static float ToAngle180(this float angle)
        {
            while (angle < -180) angle += 360;
            while (angle > 180) angle -= 360;

            return angle;
        }

        /// <summary>
        /// Wraps into 0 to 360, keeping 360 itself: -30 gives 330 and 720 stops at 360.
        /// </summary>
        public static float ToAngle360(this float angle)
        {
            while (angle < 0) angle += 360;
            while (angle > 360) angle -= 360;

            return angle;
        }
        #endregion

        #region COLOR
        /// <summary>
        /// Converts to ColorHSV and overrides one channel, returning the ColorHSV rather than a
        /// Color; H and S below work the same way.
        /// </summary>
        public static ColorHSV V(this Color col, float v)
        {
            return new ColorHSV(col) { v = v };
        }

        public static ColorHSV H(this Color col, float h)
        {
            return new ColorHSV(col) { h = h };
        }

        public static ColorHSV S(this Color col, float s)
        {
            return new ColorHSV(col) { s = s };
        }
        #endregion

        #region COMPONENT ALPHA
        public static void SetAlpha(this Graphic graphic, float a)
        {
            var c = graphic.color;
            c.a = a;
            graphic.color = c;
        }

        public static void SetColorV(this Graphic graphic, float v)
        {
            ColorHSV col = new ColorHSV(graphic.color);
            col.v = v;
            graphic.color = col;
        }

        public static void SetColorS(this Graphic graphic, float s)
        {
            ColorHSV col = new ColorHSV(graphic.color);
            col.s = s;
            graphic.color = col;
        }

        public static void SetAlpha(this SpriteRenderer sr, float a)
        {
            var c = sr.color;
            c.a = a;
            sr.color = c;
        }

        public static void SetColorV(this SpriteRenderer sr, float v)
        {
            ColorHSV col = new ColorHSV(sr.color);
            col.v = v;
            sr.color = col;
        }

        public static void SetColorS(this SpriteRenderer sr, float s)
        {
            ColorHSV col = new ColorHSV(sr.color);
            col.s = s;
            sr.color = col;
        }

        #endregion

        #region CAMERA

        /// <summary>
        /// Treats each Rect's x and y as its centre rather than its corner, matching SimpleRect.
        /// Edges that only touch count as a collision, because the separation tests use strict
        /// comparisons.
        /// </summary>
        public static bool CollidesWith(this Rect r1, Rect r2)
        {
            float w1 = r1.width/2;
            float w2 = r2.width/2;
            float h1 = r1.height/2;
            float h2 = r2.height/2;

            float leftSide1 = r1.x - w1;
            float leftSide2 = r2.x - w2;
            float rightSide1 = r1.x + w1;
            float rightSide2 = r2.x + w2;
            float topSide1 = r1.y + h1;
            float topSide2 = r2.y + h2;
            float botSide1 = r1.y - h1;
            float botSide2 = r2.y - h2;

            bool xCollision = !(rightSide1 < leftSide2 || leftSide1 > rightSide2);
            bool yCollision = !(topSide1 < botSide2 || botSide1 > topSide2);

            return xCollision && yCollision;
        }

        /// <summary>
        /// Puts the transform's world position in x and y and the rect's own size in width and
        /// height, the centre-based layout that CollidesWith reads.
        /// </summary>
        public static Rect SimpleRect(this RectTransform t)
        {
            return new Rect()
            {
                x = t.position.x,
                y = t.position.y,
                width = t.rect.width,
                height = t.rect.height
            };

        }

        public static bool IsVisibleToCamera(this Transform transform, Camera camera)
        {
            // Unity's bool conversion also treats destroyed objects as false, so a destroyed
            // transform or camera returns false.
            if (!transform || !camera) return false;

            return transform.position.IsVisibleToCamera(camera);
        }

        public static bool CanSee(this Camera camera, Transform transform)
        {
            return transform.IsVisibleToCamera(camera);
        }

        public static bool IsVisibleToCamera(this Vector3 pos, Camera camera)
        {
            if (!camera) return false;
            
            // A point counts as visible when its viewport x and y fall in 0..1 inclusive and z is
            // positive, meaning in front of the camera; points behind the camera are rejected even
            // if x and y land in range.
            var vp = camera.WorldToViewportPoint(pos);
            return vp.z > 0 && vp.x.Between(0f, 1f, true) && vp.y.Between(0f, 1f, true);
        }

        public static bool CanSee(this Camera camera, Vector3 pos)
        {
            return pos.IsVisibleToCamera(camera);
        }
        #endregion

        #region MESH
        public static void ChangeMeshColor<T>(this T comp, Color color) where T : Component
        {
            MeshFilter filter = comp.GetComponent<MeshFilter>();
            if(filter != null)
            {
                // Reading MeshFilter.mesh gives this filter its own mesh instance, so other
                // objects sharing the mesh asset keep their colors.
                Mesh mesh = filter.mesh;
                if(mesh != null)
                {
                    Color[] colors = mesh.colors;
                    // A mesh with no vertex colors gets a new array sized to its vertex count, so
                    // every vertex is tinted.
                    if (colors.Length <= 0)
                        colors = new Color[mesh.vertices.Length];
                    for (int i = 0; i < colors.Length; i++)
                        colors[i] = color;
                    mesh.colors = colors;
                }
            }
        }

        public static void ChangeMeshColor<T>(this T comp, Color32 color) where T : Component
        {
            Color setCol = color;
            ChangeMeshColor(comp, setCol);
        }

        public static void ChangeMeshColor<T>(this T comp, uint colorCode) where T : Component
        {
            ChangeMeshColor(comp, colorCode.ToColor());
        }

        public static Color GetMeshColor(this MeshFilter meshFilter)
        {
            var mesh = meshFilter.mesh;
            if (mesh != null)
            {
                Color[] colors = mesh.colors;
                return colors.Length > 0 ? colors[0] : Color.white;
            }
            return Color.white;
        }
        #endregion

        #region COLOR CODE
        /// <summary>
        /// Reads the code as 0xRRGGBBAA, red in the top byte and alpha in the lowest: 0xFF8000FF
        /// gives red 255, green 128, blue 0 and alpha 255.
        /// </summary>
        public static Color ToColor(this uint colorCode)
        {
            byte R = Convert.ToByte((colorCode & 0xff000000) >> 24);
            byte G = Convert.ToByte((colorCode & 0x00ff0000) >> 16);
            byte B = Convert.ToByte((colorCode & 0x0000ff00) >> 8);
            byte A = Convert.ToByte((colorCode & 0x000000ff));
            return new Color32(R, G, B, A);
        }

        public static Color ToColor(this int colorCode)
        {
            return ((uint)colorCode).ToColor();
        }
        #endregion

        #region OTHERS
        public static Color ChangeAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
        #endregion

        #region PHYSICS
        /// <summary>
        /// Adds an explosive force at the position
        /// </summary>
        /// <param name="body"></param>
        /// <param name="explosionForce"></param>
        /// <param name="explosionPosition"></param>
        /// <param name="explosionRadius"></param>
        public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            // The force points from the explosion to the body and drops linearly with distance:
            // radius 10 and distance 4 give wearoff 0.6, so 60% of explosionForce. At or beyond
            // the radius the force is zero. A body exactly at the explosion gets no push, because
            // normalizing a zero vector gives zero.
            var dir = (body.transform.position - explosionPosition);
            float wearoff = 1.0f - (dir.magnitude / explosionRadius);
            body.AddForce((dir.normalized * (wearoff <= 0f ? 0f : explosionForce) * wearoff));
        }

        /// <summary>
        /// Adds an explosive force at the position and adds an uplift if it is near the ground
        /// </summary>
        /// <param name="body"></param>
        /// <param name="explosionForce"></param>
        /// <param name="explosionPosition"></param>
        /// <param name="explosionRadius"></param>
        public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius, float upliftModifier)
        {
            var dir = (body.transform.position - explosionPosition);
            float wearoff = 1.0f - (dir.magnitude / explosionRadius);
            Vector3 baseForce = dir.normalized * (wearoff <= 0f ? 0f : explosionForce) * wearoff;
            body.AddForce(baseForce);

            // The uplift falls off with distance like the base force, and bodies outside the blast
            // get none. It uses upliftModifier against the radius, so an upliftModifier above the
            // radius pushes downward.
            float upliftWearoff = 1.0f - (upliftModifier / explosionRadius);
            // For example, radius 10 and upliftModifier 2 give an uplift wearoff of 0.8, so the
            // upward push is 80% of the distance-scaled strength. Unlike the base force, uplift
            // still reaches a body sitting exactly at the explosion.
            Vector3 upliftForce = Vector2.up * (wearoff <= 0f ? 0f : explosionForce) * wearoff * upliftWearoff;
            body.AddForce(upliftForce);
        }
        #endregion

        #region TIME
        /// <summary>
        /// Shows the two largest units. A day or more gives whole days plus the leftover hours, so
        /// 1 day 5 hours 30 minutes becomes 1d 5hr; otherwise it shows hours and minutes, minutes
        /// and seconds, or seconds alone. isShort switches to one-letter units.
        /// </summary>
        public static string TimeFormat(this TimeSpan span, bool isShort = false)
        {
            string strTime = string.Empty;
            if (span.TotalDays >= 1)
            {
                strTime = string.Format(!isShort ? "{0}d {1}hr" : "{0}d {1}h", (int)span.TotalDays, span.Hours);
            }
            else if (span.Hours > 0)
            {
                strTime = string.Format(!isShort ? "{0}hr {1}min" : "{0}h {1}m", span.Hours, span.Minutes);
            }
            else if (span.Minutes > 0)
            {
                strTime = string.Format(!isShort ? "{0}min {1}sec" : "{0}m {1}s", span.Minutes, span.Seconds);
            }
            else
            {
                strTime = string.Format(!isShort ? "{0}sec" : "{0}s", span.Seconds);
            }
            return strTime;
        }

        /// <summary>
        /// Shows only the largest unit. The 1.1 plural test on the integer components makes only
        /// values of 2 or more plural, so 1 hour reads as 1 hour and 2 as 2 hours; seconds always
        /// use the plural.
        /// </summary>
        public static string TimeFormatSingleElement(this TimeSpan span)
        {
            string strTime = string.Empty;
            if (span.TotalDays >= 1)
            {
                strTime = string.Format(span.TotalDays > 1.1f ? "{0} days" : "{0} day", (int)span.TotalDays);
            }
            else if (span.Hours > 0)
            {
                strTime = string.Format(span.Hours > 1.1f ? "{0} hours" : "{0} hour", span.Hours);
            }
            else if (span.Minutes > 0)
            {
                strTime = string.Format(span.Minutes > 1.1f ? "{0} minutes" : "{0} minute", span.Minutes);
            }
            else
            {
                strTime = string.Format("{0} seconds", span.Seconds);
            }
            return strTime;
        }

        /// <summary>
        /// Uses the Days component and the first nonzero unit, so 2 hours 5 minutes gives 2h; a
        /// span under one second gives just 0 with no unit.
        /// </summary>
        public static string TimeFormatSingleElementShort(this TimeSpan span)
        {
            int size = 0;
            string strTime = string.Empty;

            int day = span.Days;
            int hour = span.Hours;
            int minutes = span.Minutes;
            int seconds = span.Seconds;

            if (day > 0)
            {
                size = day;
                strTime = "d";
            }
            else if (hour > 0)
            {
                size = hour;
                strTime = "h";
            }
            else if (minutes > 0)
            {
                size = minutes;
                strTime = "m";
            }
            else if (seconds > 0)
            {
                size = seconds;
                strTime = "s";
            }

            return size + strTime;
        }

        #endregion

        #region 2D PHYSICS
        /// Updates the polygon shape of this PolygonCollider2D given a sprite with a PhysicsShape.
        /// This is useful for fast updating collision data to match with a sprite.
        /// This method does not scale the polygon, so you will need to apply scaling in a different way if the
        /// sprite's size changes.
        /// <param name="col">The Polygon Collider to update the physics shape for.</param>
        /// <param name="sprite">The sprite to get physics shape data from.</param>
        public static void UpdatePhysicsShape(this PolygonCollider2D col, Sprite sprite)
        {
            // pathCount is set first so every index passed to SetPath below exists; a sprite with
            // no physics shape leaves the collider with no paths.
            col.pathCount = sprite.GetPhysicsShapeCount();
            for (int i = 0; i < col.pathCount; ++i)
            {
                // Get the shape data for the current index
                List<Vector2> pathData = new List<Vector2>();
                sprite.GetPhysicsShape(i, pathData);

                // Update to the physics system
                col.SetPath(i, pathData.ToArray());
            }
        }
        #endregion

        /// <summary>
        /// Scans every specific culture, building a RegionInfo for each, and returns the symbol of
        /// the first region whose ISO currency code matches isoCode, ignoring case. If none
        /// matches, isoCode itself is returned. The scan is repeated on every call.
        /// </summary>
        public static string ToCurrencySymbol(this string isoCode)
        {
            var regionInfo = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(culture => culture.Name.Length > 0 && !culture.IsNeutralCulture)
                .Select(culture => new
                {
                    culture,
                    region = new RegionInfo(culture.Name)
                })
                .Where(a => string.Equals(a.region.ISOCurrencySymbol, isoCode, StringComparison.InvariantCultureIgnoreCase))
                .Select(a => a.region)
                .FirstOrDefault();

            return regionInfo == null ? isoCode : regionInfo.CurrencySymbol;
        }
    }
}
