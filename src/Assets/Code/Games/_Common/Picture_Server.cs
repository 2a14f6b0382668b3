/*
 * Holds an immutable pairing of a picture id with its Sprite, set in the constructor and exposed
 * read-only.
 */
using UnityEngine;

namespace Assets.Code.Games._Common
{
    public class Picture_Server
    {
        int _pictureId;
        Sprite _sprite;

        public Picture_Server(int pictureId, Sprite sprite)
        {
            _pictureId = pictureId;
            _sprite = sprite;
        }

        public int PictureId { get => _pictureId; }
        public Sprite Sprite { get => _sprite; }
    }
}
