using System;
using System.Collections.Generic;
using Ralsanex.Fip.Images;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// An image of a measure, held as encoded bytes (as read from a file) and decoded on first use.
    /// Decoded images of read measures can be dropped all at once to free memory; they are decoded again when needed.
    /// </summary>
    public class ImageSlot
    {
        /// <summary>
        /// Weak references keep this registry from holding slots alive. Only slots decoded from
        /// bytes are added, and each take empties the list.
        /// </summary>
        private static readonly List<WeakReference<ImageSlot>> _decodedSlots = new List<WeakReference<ImageSlot>>();

        private byte[] _bytes;
        private DrawingImage _image;

        public DrawingImage Image
        {
            get
            {
                // Decodes only when no image is held and the bytes are non-empty. An image
                // assigned through the setter is never registered.
                if (_image == null && _bytes != null && _bytes.Length > 0)
                {
                    _image = new DrawingImage(_bytes);
                    // The list is static and shared by every slot, so every access to it takes its
                    // lock.
                    lock (_decodedSlots)
                    {
                        _decodedSlots.Add(new WeakReference<ImageSlot>(this));
                    }
                }

                return _image;
            }

            set
            {
                _image = value;
                // Dropping the bytes means an assigned image is not treated as decoded, so the
                // static dispose and reset leave it alone.
                _bytes = null;
            }
        }

        /// <summary>
        /// The image as PNG (null when there is none).
        /// </summary>
        public byte[] Bytes
        {
            // With no bytes held, the image's GetBytes is called again on every read.
            get => _bytes ?? _image?.GetBytes();
            set
            {
                _bytes = value;
                _image = null;
            }
        }

        /// <summary>
        /// Disposes the images that were decoded from bytes; they are decoded again on next use.
        /// </summary>
        public static void DisposeDecodedImages()
        {
            foreach (var slot in TakeDecodedSlots())
            {
                // Only slots that still hold bytes can decode again. A slot whose image was
                // assigned directly keeps its image.
                if (slot._bytes != null)
                {
                    slot._image?.Dispose();
                    slot._image = null;
                }
            }
        }

        /// <summary>
        /// Forgets the images that were decoded from bytes, without disposing them.
        /// </summary>
        public static void ResetDecodedImages()
        {
            foreach (var slot in TakeDecodedSlots())
            {
                if (slot._bytes != null)
                {
                    // The images are not disposed, so anyone still holding one can keep using it.
                    slot._image = null;
                }
            }
        }

        public void Dispose()
        {
            _image?.Dispose();
            _image = null;
        }

        /// <summary>
        /// Copies the live slots and clears the list under the lock. Disposal then runs outside it,
        /// and a slot decoded later is registered again.
        /// </summary>
        private static List<ImageSlot> TakeDecodedSlots()
        {
            var slots = new List<ImageSlot>();
            lock (_decodedSlots)
            {
                foreach (var reference in _decodedSlots)
                {
                    if (reference.TryGetTarget(out var slot))
                    {
                        slots.Add(slot);
                    }
                }

                _decodedSlots.Clear();
            }

            return slots;
        }
    }
}
