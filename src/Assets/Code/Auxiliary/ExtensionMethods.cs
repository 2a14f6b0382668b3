/*
 * Stateless extension helpers. They load rank badge sprites through Addressables, clean up
 * strings, and read the equipped items from a SmartFox user variable. They also search and destroy
 * children under a Transform and flatten collections into one line per element. The sprite loader
 * reports failures through Exceptions_Handler instead of throwing.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Code.Network;
using Assets.Code.Player;
using DG.Tweening;
using JetBrains.Annotations;
using SmartFoxClientAPI.Data;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Assets.Code.Auxiliary
{
    public static class ExtensionMethods
    {
        public static void SetSpriteToImage(this Image image, int rank, bool hasTaxi,string suffix = "")
        {
                // The address is RANKS_PATH plus rank, plus "_upgrade" when hasTaxi is true, plus
                // suffix and ".png". For example, rank 5 with a taxi and suffix "_b" gives
                // RANKS_PATH + "5_upgrade_b.png". The Completed callback runs later, and any
                // exception inside it becomes an initiated report with a null class object.
                Addressables.LoadAssetAsync<Sprite>(Globals.RANKS_PATH + rank + (hasTaxi? "_upgrade":string.Empty)+suffix+".png").Completed += (handle) =>
                {
                    try
                    {
                        image.sprite = handle.Result;
                        image.gameObject.SetActive(true);
                    }
                    catch (Exception e)
                    {
                        Exceptions_Handler.Instance.SendInitiatedReportForObservation("ExtensionMethods", "SetSpriteToImage", "SetSpriteToImage: with params: rank= " + rank.ToString()+ "; hasTaxi=" + hasTaxi.ToString()+ ";  suffix = "  + suffix + "; and exception= " + e.Message,null);
                    }
                };
        }
        
        public static string SplitOnUpperCase(this string input)
        {
            var sb = new StringBuilder();
            foreach (var t in input)
            {
                if (char.IsUpper(t))
                {
                    // A space goes before every uppercase letter, the first one included. For
                    // example, "HelloWorld" becomes " Hello World" with a leading space.
                    sb.Append(new StringBuilder(" "+t+""));
                    continue;
                }

                sb.Append(t);
            }

            return sb.ToString();
        }

        public static string RemoveSpecialCharacters(this string str)
        {
            // Keeps only ASCII letters and digits. For example, "a-b c!" becomes "abc".
            return Regex.Replace(str, "[^a-zA-Z0-9]+", "",
                RegexOptions.Compiled);
        }
        
        public static string RemoveSpecialCharactersSolmevik(this string str)
        {
            // Keeps Latin letters, spaces, the marks . , ! ? and Hebrew letters from א to ת.
            // Digits are removed.
            return Regex.Replace(str, "[^a-zA-Z.,!? א-ת]+", "",
                RegexOptions.Compiled);
        }

        public static string UpperCase(this string content)
        {
            // An empty string makes Substring(0, 1) throw.
            return content.Substring(0, 1).ToUpper() + content.Substring(1);
        }
        public static User_Equipped GetUserEquipped(this User user)
        {
            // Variable "e" holds one or more comma-separated integers. "3,7" gives
            // User_Equipped(3, 7), "3" gives User_Equipped(3), and parts after the second are
            // ignored. Non-numeric text makes int.Parse throw, and a missing variable gives the
            // default constructor.
            if (user.GetVariable("e") != null)
            {
                var array = user.GetVariable("e").ToString();
                if (array.Contains(","))
                {
                    var split = array.Split(',');
                    return new User_Equipped(int.Parse(split[0]),int.Parse(split[1]));
                }
                return new User_Equipped(int.Parse(array));
            }
            return new User_Equipped();
        }

        [CanBeNull]
        public static Transform GetChildWithName([NotNull] this Transform self, [NotNull] string name)
        {
            // Depth-first search, the node itself first. It returns the first match in child
            // order, or null when nothing matches.
            if (self.name == name)
                return self;

            for (var index = 0; index < self.childCount; index++)
            {
                var t = self.GetChild(index);
                var result = t.name == name ? t : t.GetChildWithName(name);
                if (result != null)
                    return result;
            }

            return null;
        }

        public static void DestroyChildren([NotNull] this Transform self)
        {
            // Object.Destroy takes effect at the end of the frame, so childCount and the child
            // indexes stay stable during the loop.
            for (int i = 0; i < self.childCount; i++)
            {
                Object.Destroy(self.GetChild(i).gameObject);
            }
        }
        public static void DestroyChildrenNotifications([NotNull] this Transform self)
        {
            for (int i = 0; i < self.childCount; i++)
            {
                // Only children carrying a Prompt_Notification component are destroyed.
                if(self.GetChild(i).GetComponent<UI.Prompts.Prompt_Notification>() != null)
                Object.Destroy(self.GetChild(i).gameObject);
            }
        }

        public static void DestroyChildrenWithException([NotNull] this Transform self, params int[] list)
        {
            for (int i = 0; i < self.childCount; i++)
            {
                // The list holds child indexes to keep. For example, (0, 2) keeps the first and
                // third children.
                if (!list.Contains(i))
                    Object.Destroy(self.GetChild(i).gameObject);
            }
        }

        public static Vector3 Add(this Vector3 self, Vector2 addition)
        {
            // Adds x and y and leaves z unchanged.
            return new Vector3(self.x + addition.x, self.y + addition.y, self.z);
        }
        
        /// <summary>
        /// Writes one line per element using ToString. A null element throws.
        /// </summary>
        public static string ToFlatString(this IList self)
        {
            var stringBuilder = new StringBuilder();

            foreach (var obj in self)
            {
                stringBuilder.AppendLine(obj.ToString());
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Same output for collections that have no index.
        /// </summary>
        public static string ToFlatString(this ICollection self)
        {
            var stringBuilder = new StringBuilder();

            foreach (var obj in self)
            {
                stringBuilder.AppendLine(obj.ToString());
            }

            return stringBuilder.ToString();
        }
       
    }
  
}
