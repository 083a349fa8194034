/*
 * Gives subclasses component properties that call GetComponent until it returns something and then
 * reuse the stored reference; each property passes its own backing field by ref to one shared
 * helper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
    /// <summary>
    /// MonoBehaviour with cached getters for the components scripts use most. Each is null when
    /// the object has no such component.
    /// </summary>
    public class RGMonoBehaviour : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Rigidbody2D _rigidbody2d;
        private SpriteRenderer _spriteRenderer;
        private Image _image;
        private MeshRenderer _meshRenderer;
        private MeshFilter _meshFilter;
        private ParticleSystem _particleSystem;

        public RectTransform rectTransform => Cached(ref _rectTransform);
        public Rigidbody2D rigidbody2d => Cached(ref _rigidbody2d);
        public SpriteRenderer spriteRenderer => Cached(ref _spriteRenderer);
        public Image image => Cached(ref _image);
        public MeshRenderer meshRenderer => Cached(ref _meshRenderer);
        public MeshFilter meshFilter => Cached(ref _meshFilter);
        public ParticleSystem particleSystem => Cached(ref _particleSystem);

        private TComponent Cached<TComponent>(ref TComponent field) where TComponent : Component
        {
            // A lookup that finds nothing leaves the field null, so an object without that
            // component repeats GetComponent on every access.
            if (field == null)
            {
                field = GetComponent<TComponent>();
            }

            return field;
        }
    }
}
