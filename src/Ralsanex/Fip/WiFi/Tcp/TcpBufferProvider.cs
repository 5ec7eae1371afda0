/*
 * Hands out receive buffers so each exchange does not allocate a new array. Live video actions
 * cycle through three preallocated buffers of fixed size. Every other action gets its own buffer,
 * kept per action instance and grown when ReceiveLenght exceeds it. A buffer is reused on the next
 * call, so its contents last only until then.
 */
using System.Collections.Generic;
namespace Ralsanex.Fip.WiFi.Tcp
{
    class TcpBufferProvider
    {
        #region Fields

        private readonly RotatingBuffers _liveVideoBuffers;
        /// <summary>
        /// Keyed by action instance. Entries are only added, so each action keeps its buffer for
        /// the provider's lifetime.
        /// </summary>
        private readonly Dictionary<TcpAction, TcpActionBuffer> _actionBuffers;

        #endregion

        #region Constructor

        public TcpBufferProvider()
        {
            _liveVideoBuffers = new RotatingBuffers(3, 76176);
            _actionBuffers = new Dictionary<TcpAction, TcpActionBuffer>();
        }

        #endregion

        #region Methods - Public

        public byte[] GetBuffer(TcpAction action)
        {
            // Rotation keeps the two previously returned video buffers intact while the next one
            // is filled.
            if (action is Probe.LiveVideo.LiveVideoAction)
            {
                return _liveVideoBuffers.GetBuffer();
            }

            var actionBuffer = default(TcpActionBuffer);
            if (!_actionBuffers.TryGetValue(action, out actionBuffer))
            {
                _actionBuffers[action] = actionBuffer = new TcpActionBuffer();
            }
            return actionBuffer.GetBuffer(action.ReceiveLenght);
        }

        #endregion

        #region TcpActionBuffer - Private Class

        private class TcpActionBuffer
        {
            byte[] _buffer = null;

            #region Methods - Public
            public byte[] GetBuffer(int size)
            {
                // The buffer is replaced only when too small, so it may be longer than the reply;
                // the received byte count tells how much is valid.
                if (_buffer == null || _buffer.Length < size)
                    _buffer = new byte[size];
                return _buffer;
            }
            #endregion
        }
        #endregion

        #region RotatingBuffers - Private Class

        private class RotatingBuffers
        {
            #region Fields
            private readonly List<byte[]> _rotatingBuffers;
            private int _rotatingBufferIndex;
            #endregion

            #region Constructor
            public RotatingBuffers(int count, int size)
            {
                _rotatingBufferIndex = 0;
                _rotatingBuffers = new List<byte[]>();
                for (var i = 0; i < count; i++)
                {
                    var buffer = new byte[size];
                    buffer.Initialize();
                    _rotatingBuffers.Add(buffer);
                }
            }
            #endregion

            #region Methods - Public
            public byte[] GetBuffer()
            {
                var retVal = _rotatingBuffers[_rotatingBufferIndex];
                // The index wraps, so with three buffers it returns 0, 1, 2, 0 and so on.
                _rotatingBufferIndex = (++_rotatingBufferIndex) % _rotatingBuffers.Count;
                return retVal;
            }
            #endregion
        }
        #endregion
    }
}
