/*
 * Wraps another stream and passes reads, writes, seeks, flushes and length changes straight
 * through to it, while adding two things around Read and Write. Each of them first throws an
 * IOException if an assigned background worker has a cancellation pending. After the inner call,
 * each works out a whole percentage from the wrapped stream's position and raises ProgressChanged
 * only when that value is higher than the last one reported. Reads measure against the wrapped
 * stream's Length, and writes measure against WriteEstimatedLength, which the caller sets before
 * writing. Without a worker, no cancellation check takes place.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Stream wrapper to control background worker and report progress.
    /// </summary>
    public class BackgroundStream : Stream
    {
        //
        // Fields
        //
        
        private Stream stream;
        /// <summary>
        /// Highest percentage reported so far. Read and Write share it and nothing resets it, so
        /// events only ever rise; once 100 has been reported, this instance raises no further
        /// events.
        /// </summary>
        private int lastProgress = 0;
        
        private BackgroundWorker backgroundWorker;
        
        /// <summary>
        /// Expected total number of bytes to be written. The default of 0 turns off progress
        /// reporting for writes.
        /// </summary>
        private long writeEstimatedLength = 0;


        //
        // Properties
        //
        
        public Stream Stream
        {
            get
            {
                return stream;
            }
        }
        
        /// <summary>
        /// Write-only. It must be set before reading or writing starts for cancellation to be
        /// checked at all.
        /// </summary>
        public BackgroundWorker BackgroundWorker
        {
            set
            {
                backgroundWorker = value;
            }
        }
        
        public long WriteEstimatedLength
        {
            get
            {
                return writeEstimatedLength;
            }
            
            set
            {
                writeEstimatedLength = value;
            }
        }

        public override bool CanRead
        {
            get
            {
                return stream.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return stream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return stream.CanWrite;
            }
        }

        public override long Position
        {
            get
            {
                return stream.Position;
            }
            
            set
            {
                stream.Position = value;
            }
        }
        
        public override long Length
        {
            get
            {
                return stream.Length;
            }
        }

        
        //
        // Constructors/destructors
        //
        
        public BackgroundStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            this.stream = stream;
        }


        //
        // Events
        //
        
        public event ProgressChangedEventHandler ProgressChanged;


        //
        // Methods
        //
        
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Checked before the wrapped stream is touched, so a call made after cancellation
            // transfers no bytes.
            if ((backgroundWorker != null) && (backgroundWorker.CancellationPending))
            {
                throw new IOException("canceled.");
            }
            
            int length = stream.Read(buffer, offset, count);
            
            if (ProgressChanged != null)
            {
                // Position is read after the inner read, so it counts the bytes consumed so far.
                // Example: Position 512 with Length 2048 gives 512*100/2048 = 25.
                int progress = (int)((double)Position * 100 / Length);
                
                if (progress > lastProgress)
                {
                    lastProgress = progress;
                    
                    ProgressChanged(this, new ProgressChangedEventArgs(lastProgress, null));
                }
            }

            return length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if ((backgroundWorker != null) && (backgroundWorker.CancellationPending))
            {
                throw new IOException("canceled.");
            }

            stream.Write(buffer, offset, count);
            
            // Requires a nonzero estimate, which also keeps the division below away from zero.
            if ((ProgressChanged != null) && (writeEstimatedLength != 0))
            {
                // Example: Position 3000 with an estimate of 4000 gives 75. A position beyond the
                // estimate gives a value above 100, which is reported as is.
                int progress = (int)((double)Position * 100 / writeEstimatedLength);
                
                if (progress > lastProgress)
                {
                    lastProgress = progress;
                    
                    ProgressChanged(this, new ProgressChangedEventArgs(lastProgress, null));
                }
            }
        }
        
        public override void Flush()
        {
            stream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            stream.SetLength(value);
        }
    } // End of BackgroundStream class
} // End of namespace
