namespace Yarn.Unity.Example
{
    using UnityEngine;

    /// <summary>
    /// Allows a sprite to change between predefined sprites registered in
    /// the Unity inspector.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteSwitcher : MonoBehaviour
    {
        /// <summary>
        /// Represents a sprite with a name.
        /// </summary>
        [System.Serializable]
        public struct SpriteInfo
        {
            /// <summary>
            /// Compared with == against the command argument, so matching is case-sensitive.
            /// </summary>
            public string name;
            public Sprite sprite;
        }

        /// <summary>
        /// The sprites to use for switching.
        /// </summary>
        public SpriteInfo[] sprites;

        [YarnCommand("setsprite")]
        public void UseSprite(string spriteName)
        {
            Sprite useSprite = null;
            // First entry with a matching name wins, and later duplicates are never used.
            foreach (SpriteInfo spriteInfo in sprites)
            {
                if (spriteInfo.name == spriteName)
                {
                    useSprite = spriteInfo.sprite;
                    break;
                }
            }

            // An unknown name, or a matching entry with no sprite, logs an error and leaves the
            // current sprite in place.
            if (useSprite == null)
            {
                Debug.LogErrorFormat("Can't find sprite named {0}!", spriteName);
                return;
            }

            GetComponent<SpriteRenderer>().sprite = useSprite;
        }
    }
}
