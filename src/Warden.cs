/*
 * Drives a serial-attached controller board. Static command builders put frames that start with
 * 0x3E and an opcode through warden_send, which queues them on a SerialCommunicationManager; that
 * manager's send thread writes them to the port. Its receive thread reads single bytes, frames
 * each reply that starts with 0x3C as opcode plus payload, and queues it. getThreadMessage, polled
 * from the game side, drains those replies, keeps the shared keystates table and switch counters
 * up to date, and turns switch replies into ("_active"/"_inactive", switch) events. Read, write or
 * open failures close the port and start a background loop that retries until it reopens or
 * shutdown stops it for good. Connect must run first, since almost every other call uses the game
 * link and manager it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Holds one board connection at a time in static fields, shared by the game thread, the manager's
/// worker threads and its reconnect thread.
/// </summary>
public static class Warden
{
    // --- NEW PORT HANDLING WITH SERIAL MANAGER CLASS ---
    public class SerialCommunicationManager
    {
        /// <summary>
        /// Owns one SerialPort and two worker threads, with the game link used for disconnect and
        /// connect flags and bad-message reports. The constructor opens the port at once. Any open,
        /// read or write error goes through ScheduleReconnect, which tears down and retries on a
        /// third thread.
        /// </summary>
        pinballController game;
        public SerialPort serialPort;
        /// <summary>
        /// Loop condition for both worker threads. Stop and a failing worker clear it, and it is
        /// set again just before the threads start. It is volatile so the workers see the change
        /// without a lock.
        /// </summary>
        public volatile bool isRunning = true;
        /// <summary>
        /// Locked on itself. SendCommand adds to it and SendThread drains it.
        /// </summary>
        private Queue<byte[]> sendQueue = new Queue<byte[]>();
        /// <summary>
        /// Complete replies, each its own 8-byte array with the opcode at index 0. The receive
        /// thread and the readers lock on the queue itself.
        /// </summary>
        private Queue<byte[]> receivedDataQueueNew = new Queue<byte[]>();
        private string thisPortName;
        private Thread sendThread;
        private Thread receiveThread;
        /// <summary>
        /// Serializes Open and Close on serialPort across the constructor, Stop, ScheduleReconnect
        /// and Reconnect, which can run on different threads.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Receive framing: skip bytes until the 0x3C start marker, take one opcode byte, then read
        /// the payload whose size that opcode fixes.
        /// </summary>
        private enum states
        {
            waitForCaret,
            waitForOpcode,
            payload
        }
        /// <summary>
        /// Touched only by the receive thread and by resetMessageBuffer.
        /// </summary>
        private states inputState = states.waitForCaret;
        /// <summary>
        /// Next index in message to write. It starts at 1 after an opcode because index 0 holds the
        /// opcode.
        /// </summary>
        private int pointer;
        /// <summary>
        /// Payload size for the current opcode. A frame is done once the byte at index length has
        /// been stored.
        /// </summary>
        private int length;

        /// <summary>
        /// Scratch frame: opcode at 0 and payload at 1..length. The largest payload, 7 bytes for
        /// version_data_return, fills all eight slots.
        /// </summary>
        private byte[] message = new byte[8]; // Adjust this size as needed

        // Reconnect handling
        private volatile bool isReconnecting = false;
        /// <summary>
        /// Set only through Stop(true) and never cleared. Once set, ScheduleReconnect does nothing
        /// and a running reconnect loop exits.
        /// </summary>
        private volatile bool stoppedForGood = false;
        /// <summary>
        /// A failed attempt sleeps this long twice, once in its catch and again at the top of the
        /// next pass.
        /// </summary>
        private const int reconnectInterval = 1000; // 1 second

        // Hex message debug
        private bool wardenHexDebug = false;

        // Constructor
        public SerialCommunicationManager(string portName, int baudRate, pinballController gameLink)
        {
            game = gameLink;
            thisPortName = portName;
            serialPort = new SerialPort(portName, baudRate);
            // Puts the parser in waitForCaret with an 0xFF-filled buffer before the receive thread
            // exists.
            resetMessageBuffer();
            // Opening happens here. A failure is not thrown to the caller; it starts the reconnect
            // loop instead.
            StartThreads();
        }

        /// <summary>
        /// New Thread objects are made on every call because a .NET Thread cannot be started twice,
        /// and Reconnect calls this again after a drop.
        /// </summary>
        private void StartThreads()
        {
            sendThread = new Thread(SendThread);
            receiveThread = new Thread(ReceiveThread);

            try
            {
                lock (lockObject)
                {
                    // On the Reconnect path the port is already open, so this open is skipped
                    // there.
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open();
                        serialPort.DiscardInBuffer();  // Flush incoming data buffer
                        serialPort.DiscardOutBuffer(); // Flush outgoing data buffer
                    }
                }

                // Set before Start so neither loop ends on its first check after an earlier Stop
                // cleared the flag.
                isRunning = true;
                sendThread.Start();
                receiveThread.Start();

                Debug.Log("Serial port " + thisPortName + " opened and threads started");
            }
            catch (Exception ex)
            {
                Debug.Log("[X] ERROR: Failed to open serial port: " +  thisPortName + " | " + ex);
                // Open failures land here. ScheduleReconnect clears isRunning through Stop, so
                // isConnected reports false until a retry succeeds.
                ScheduleReconnect();  // Start reconnecting if port fails to open
            }
        }

        /// <summary>
        /// Clears isRunning so both loops end after their current step, then closes the port under
        /// the lock. forGood is OR-ed in, so a later plain Stop() never re-enables reconnects.
        /// </summary>
        public void Stop(bool forGood = false)
        {
            Debug.Log("Stopping COM port " + thisPortName + " and associated threads");
            // Stopped for good (Warden.shutdown), the port is not opened again.
            stoppedForGood |= forGood;
            // The worker threads are not joined; they notice the flag on their next loop check.
            isRunning = false;
            lock (lockObject)
            {
                if (serialPort.IsOpen)
                    serialPort.Close();
            }
        }

        // --- Reconnect Scheduling ---
        public void ScheduleReconnect()
        {
            // isReconnecting lets only the first failing caller start a reconnect. The send and
            // receive threads can both fail on the same drop, and the second call does nothing
            // here.
            if (!isReconnecting && !stoppedForGood)
            {
                // Flags the drop to the game. Reconnect raises showConnect once the port is back.
                game.showDisconnect = true;
                isReconnecting = true;
                Debug.Log("Closing port " + thisPortName + " due to error...");

                try
                {
                    lock (lockObject)
                    {
                        if (serialPort.IsOpen)
                            serialPort.Close();
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to close serial port: " + ex.Message);
                }

                // The port is already closed by the step above. The call's effect here is clearing
                // isRunning so any worker still looping leaves.
                Stop();  // Stop other threads gracefully

                // The retry loop runs on its own thread, so the caller, a worker thread or the
                // game side via getThreadMessage, returns without waiting on the sleeps.
                Thread reconnectThread = new Thread(Reconnect);
                reconnectThread.Start();
            }
        }


        // --- Reconnect Loop ---
        private void Reconnect()
        {
            // Ends on the first successful reopen or once stoppedForGood is set. After a failure
            // the next attempt comes about 2000 ms later, one sleep in the catch plus one at the
            // top.
            while (isReconnecting && !stoppedForGood)
            {
                try
                {
                    Debug.Log("Attempting reconnect to serial port " + thisPortName + "...");
                    Thread.Sleep(reconnectInterval);  // Wait before retrying

                    lock (lockObject)
                    {
                        // Checked again under the lock, so a shutdown that lands during the sleep
                        // keeps the port from being reopened.
                        if (stoppedForGood)
                            break;
                        if (serialPort.IsOpen)
                        {
                            Debug.LogWarning("Port " +  thisPortName + " was open before reconnect attempt, closing...");
                            serialPort.Close(); // Just in case
                        }

                        serialPort.Open();  // Open the port
                        // Drops bytes buffered on both sides from before the drop.
                        serialPort.DiscardInBuffer();  // Flush incoming data buffer
                        serialPort.DiscardOutBuffer(); // Flush outgoing data buffer
                    }

                    isRunning = true;
                    // Cleared before StartThreads, so SendCommand accepts commands again, and an
                    // open failure inside StartThreads can schedule a fresh reconnect.
                    isReconnecting = false;
                    StartThreads();  // Restart threads

                    Debug.Log("Reconnected to serial port " + thisPortName + "!");

                    // Initial inotification
                    game.showConnect = true;
                    // These game calls run on this reconnect thread, not on the game's own thread.
                    game.reconnectScan();
                    game.pingWatchDoge();
                    break;
                }
                catch (Exception ex)
                {
                    Debug.Log("Reconnect failed: " + ex.Message + " re-trying in 1 second");
                    // Together with the sleep at the top of the loop, this spaces failed attempts
                    // about two seconds apart.
                    Thread.Sleep(reconnectInterval);  // Wait 1 second before retrying
                }
            }
        }

        // Public method to queue data for sending
        public void SendCommand(byte[] cmd)
        {
            // Commands offered while stopped or reconnecting are dropped without error, not held
            // for later.
            if (isRunning && !isReconnecting)
            {
                lock (sendQueue)
                {
                    sendQueue.Enqueue(cmd);
                }
            }
        }

        // Sending logic
        private void SendThread()
        {
            try
            {
                while (isRunning)
                {
                    if (sendQueue.Count > 0)
                    {
                        // The whole queue moves into a local list under the lock and is written
                        // outside it, so SendCommand callers never wait on a serial write.
                        List<byte[]> localBatch = new List<byte[]>();

                        // Minimize lock time by quickly dequeueing all items
                        lock (sendQueue)
                        {
                            while (sendQueue.Count > 0)
                            {
                                localBatch.Add(sendQueue.Dequeue());
                            }
                        }

                        // Send each message outside the lock
                        foreach (var cmd in localBatch)
                        {
                            serialPort.Write(cmd, 0, cmd.Length);
                        }
                    }
                    else
                    {
                        // An idle queue therefore adds up to 20 ms before a newly queued command
                        // is written.
                        Thread.Sleep(20);  // Sleep 20ms only if there's nothing to send
                    }
                }
            }
            catch (Exception ex)
            {
                // Any write error ends this thread. Commands left in localBatch are lost, while
                // those still in sendQueue stay there for the next send thread.
                Debug.LogError("[X] ERROR: Failed to write to serial port: " + thisPortName + " " + ex.Message);
                isRunning = false; // Stop the thread cleanly
                ScheduleReconnect();
            }
        }


        // Receiving thread logic
        private void ReceiveThread()
        {
            try
            {
                // One-byte reads let the state machine act on each byte as it arrives.
                byte[] buffer = new byte[1];
                while (isRunning)
                {
                    try
                    {
                        int read = serialPort.BaseStream.Read(buffer, 0, 1);
                        // A read that returns no byte is skipped and the loop reads again.
                        if (read < 1) continue;
                        byte receivedData = buffer[0];
                        switch (inputState)
                        {
                            // Bytes before a start marker, including the rest of a rejected frame,
                            // are discarded here.
                            case states.waitForCaret:
                                if (receivedData == 0x3C) // "<"
                                    inputState = states.waitForOpcode;
                                break;

                            case states.waitForOpcode:
                                // The opcode fixes how many payload bytes follow. For example,
                                // 0x98 takes 2, so that frame is opcode, switch number, state
                                // byte.
                                switch (receivedData)
                                {
                                    case 0x01: // switch_closed
                                        length = 1;
                                        break;
                                    case 0x00: // switch_opened
                                        length = 1;
                                        break;
                                    case 0x98:  // sw_read_match_closed
                                        length = 2;
                                        break;
                                    case 0xA8:  // cfg_coil_data_return
                                        length = 5;
                                        break;
                                    case 0x97:  // version_data_return
                                        length = 7;
                                        break;
                                    case 0xA2:  // error_report
                                        length = 1;
                                        break;
                                    default:
                                        // buffer still holds the rejected opcode, so that byte is
                                        // what gets logged. continue moves on to the next read,
                                        // and framing restarts at the next 0x3C.
                                        Debug.Log("WARDEN INVALID OPCODE: " + BitConverter.ToString(buffer));
                                        inputState = states.waitForCaret;
                                        game.badMessageFlagWarden();
                                        continue;
                                }
                                // The opcode goes to index 0, so payload bytes start at index 1.
                                message[0] = receivedData;
                                pointer = 1;
                                inputState = states.payload;
                                break;

                            case states.payload:
                                message[pointer] = receivedData;
                                // Complete when the byte at index length is stored. For 0x01, with
                                // length 1, that is the first payload byte, message[1].
                                if (pointer == length)
                                {
                                    if (wardenHexDebug)
                                        Debug.Log("WARDEN->PC " + BitConverter.ToString(message));
                                    // Message complete, queue it
                                    lock (receivedDataQueueNew)
                                    {
                                        // message is reused for the next frame and refilled with
                                        // 0xFF straight after, so the queue needs its own array.
                                        // Unused tail slots reach the reader as 0xFF.
                                        receivedDataQueueNew.Enqueue((byte[])message.Clone()); // Clone to ensure thread safety
                                    }
                                    resetMessageBuffer();
                                }
                                else
                                {
                                    // Keeps writes inside the 8-byte buffer. An over-long frame is
                                    // dropped and reported, and parsing returns to waitForCaret.
                                    if (++pointer > 7)
                                    {
                                        Debug.Log("WARDEN-PC ERROR: Input buffer full: " + BitConverter.ToString(message));
                                        game.badMessageFlagWarden();
                                        resetMessageBuffer();
                                    }
                                }
                                break;
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other read error ends the receive thread and takes the shared reconnect
                // path.
                Debug.LogError("[X] ERROR: reading from serial port: " + thisPortName + ". Error: " + ex.Message);
                isRunning = false; // Stop the thread cleanly
                ScheduleReconnect();
            }
        }

        /// <summary>
        /// Returns the count rather than a bool, so a caller can drain exactly that many replies
        /// with ReceiveMessage.
        /// </summary>
        public int IsDataAvailable()
        {
            lock (receivedDataQueueNew)
            {
                return (receivedDataQueueNew.Count);
            }
        }

        /// <summary>
        /// Call only after a non-zero IsDataAvailable, since Queue.Dequeue throws
        /// InvalidOperationException on an empty queue. The array returned is the one queued by the
        /// receive thread, so the caller owns it.
        /// </summary>
        public byte[] ReceiveMessage()
        {
            byte[] dataMessage = new byte[8];

            lock (receivedDataQueueNew)
            {
                dataMessage = receivedDataQueueNew.Dequeue();
            }
            return (dataMessage);
        }
        /// <summary>
        /// Called once in the constructor and after each complete or over-long frame. Leaves the
        /// parser waiting for the next 0x3C.
        /// </summary>
        public void resetMessageBuffer()
        {
            // Reset the message buffer using attribute message
            for (int i = 0; i < 8; i++)
                message[i] = 0xFF;
            pointer = 0;
            length = 0;
            inputState = states.waitForCaret;
        }
        /// <summary>
        /// Flips the flag the receive thread checks before logging each complete frame, and returns
        /// the new value.
        /// </summary>
        public bool hexDebugToggle()
        {
            wardenHexDebug = !wardenHexDebug;
            return wardenHexDebug;
        }
    }

    // --- OLD SERIAL PORT HANDLING --- 

    public class SerialCommunicationManagerOld
    {

        /// <summary>
        /// Same open, send and reconnect flow as SerialCommunicationManager, but it has no
        /// stop-for-good flag and queues bytes instead of whole frames.
        /// </summary>
        pinballController game;
        public SerialPort serialPort;
        public volatile bool isRunning = true;
        private Queue<byte[]> sendQueue = new Queue<byte[]>();
        /// <summary>
        /// Raw bytes, not frames: each finished reply is pushed byte by byte with a 0x3C in front,
        /// and ReceiveByte pops one byte at a time.
        /// </summary>
        private Queue<byte> receivedDataQueue = new Queue<byte>();
        private string thisPortName;
        private Thread sendThread;
        private Thread receiveThread;
        private int pointer;
        private int length;
        private byte[] message = new byte[8];
        private object lockObject = new object();

        // Reconnect handling
        private volatile bool isReconnecting = false;
        private const int reconnectInterval = 1000; // 1 second

        /// <summary>
        /// Unlike the other constructor, the parse state is not reset here. pointer and length
        /// start at their default 0.
        /// </summary>
        public SerialCommunicationManagerOld(string portName, int baudRate, pinballController gameLink)
        {
            game = gameLink;
            thisPortName = portName;
            serialPort = new SerialPort(portName, baudRate);
            StartThreads();
        }

        private void StartThreads()
        {
            sendThread = new Thread(SendThread);
            receiveThread = new Thread(ReceiveThread);

            try
            {
                lock (lockObject)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open();
                        serialPort.DiscardInBuffer();  // Flush incoming data buffer
                        serialPort.DiscardOutBuffer(); // Flush outgoing data buffer
                    }
                }

                isRunning = true;
                sendThread.Start();
                receiveThread.Start();

                Debug.Log("Serial port " + thisPortName + " opened and threads started");
            }
            catch (Exception ex)
            {
                Debug.Log("ERROR: Failed to open serial port: " +  thisPortName + " | " + ex);
                ScheduleReconnect();  // Start reconnecting if port fails to open
            }
        }

        /// <summary>
        /// Only clears isRunning and closes the port. It does not stop a running reconnect loop.
        /// </summary>
        public void Stop()
        {
            Debug.Log("Stopping COM port " + thisPortName + " and associated threads");
            isRunning = false;
            lock (lockObject)
            {
                if (serialPort.IsOpen)
                    serialPort.Close();
            }
        }

        // --- Reconnect Scheduling ---
        private void ScheduleReconnect()
        {
            // Private, so only this class's own threads and StartThreads start a reconnect.
            // isReconnecting keeps it to one reconnect at a time.
            if (!isReconnecting)
            {
                isReconnecting = true;
                Debug.Log("Closing port " + thisPortName + " due to error...");

                try
                {
                    lock (lockObject)
                    {
                        if (serialPort.IsOpen)
                            serialPort.Close();
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to close serial port: " + ex.Message);
                }

                Stop();  // Stop other threads gracefully

                Thread reconnectThread = new Thread(Reconnect);
                reconnectThread.Start();
            }
        }


        // --- Reconnect Loop ---
        private void Reconnect()
        {
            // Retries until the port opens. Nothing outside Reconnect clears isReconnecting, so
            // Stop does not end this loop.
            while (isReconnecting)
            {
                try
                {
                    Debug.Log("Attempting reconnect to serial port " + thisPortName + "...");
                    Thread.Sleep(reconnectInterval);  // Wait before retrying

                    lock (lockObject)
                    {
                        if (serialPort.IsOpen)
                        {
                            Debug.LogWarning("Port " +  thisPortName + " was open before reconnect attempt, closing...");
                            serialPort.Close(); // Just in case
                        }

                        serialPort.Open();  // Open the port
                        serialPort.DiscardInBuffer();  // Flush incoming data buffer
                        serialPort.DiscardOutBuffer(); // Flush outgoing data buffer
                    }

                    isRunning = true;
                    isReconnecting = false;
                    StartThreads();  // Restart threads

                    Debug.Log("Reconnected to serial port " + thisPortName + "!");

                    // Initial inotification
                    game.reconnectScan();
                    break;
                }
                catch (Exception ex)
                {
                    Debug.Log("Reconnect failed: " + ex.Message + " re-trying in 1 second");
                    Thread.Sleep(reconnectInterval);  // Wait 1 second before retrying
                }
            }
        }

        // Public method to queue data for sending
        public void SendCommand(byte[] cmd)
        {
            if (isRunning && !isReconnecting)
            {
                lock (sendQueue)
                {
                    sendQueue.Enqueue(cmd);
                }
            }
        }

        /// <summary>
        /// Same drain-under-lock, write-outside-lock batching as the other manager. A write error
        /// drops the rest of the batch and schedules a reconnect.
        /// </summary>
        private void SendThread()
        {
            try
            {
                while (isRunning)
                {
                    if (sendQueue.Count > 0)
                    {
                        List<byte[]> localBatch = new List<byte[]>();

                        // Minimize lock time by quickly dequeueing all items
                        lock (sendQueue)
                        {
                            while (sendQueue.Count > 0)
                            {
                                localBatch.Add(sendQueue.Dequeue());
                            }
                        }

                        // Send each message outside the lock
                        foreach (var cmd in localBatch)
                        {
                            serialPort.Write(cmd, 0, cmd.Length);
                        }
                    }
                    else
                    {
                        Thread.Sleep(20);  // Sleep 20ms only if there's nothing to send
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("ERROR: Failed to write to serial port: " + thisPortName + " " + ex.Message);
                isRunning = false; // Stop the thread cleanly
                ScheduleReconnect();
            }
        }

        /// <summary>
        /// Polls BytesToRead and sleeps 20 ms when nothing is waiting, rather than blocking on a
        /// read.
        /// </summary>
        private void ReceiveThread()
        {
            try
            {
                while (isRunning)
                {
                    if (serialPort.BytesToRead > 0)
                    {
                        int receivedData = serialPort.ReadByte();

                        // Violently forcing switch closed bytes into a new
                        // packet leading with "<"
                        if (pointer == 0)
                        {
                            // At the start of a frame a 0x3C byte is dropped. Any other byte is
                            // taken as the opcode, and a 0x3C is written in front of it, so every
                            // queued frame starts with the marker.
                            if (receivedData != 0x3C)
                            {
                                message[pointer++] = 0x3C;
                                message[pointer++] = (byte)receivedData;

                                // Payload size by opcode, before the shift for the inserted
                                // marker.
                                switch (receivedData)
                                {
                                    case 0x01: // switch_closed
                                        length = 1;
                                        break;
                                    case 0x00: // switch_opened
                                        length = 1;
                                        break;
                                    case 0x98:  // sw_read_match_closed
                                        length = 2;
                                        break;
                                    case 0xA8:  // cfg_coil_data_return
                                        length = 5;
                                        break;
                                    case 0xA2:  // error_report
                                        length = 1;
                                        break;
                                }

                                // Adds one for the inserted 0x3C. Worked case: bytes 0x01 0x05
                                // give message 3C 01 05, with pointer 2 and length 2; the 0x05
                                // lands at index 2, which equals length, so three bytes are
                                // queued.
                                length++;
                            }
                        }
                        else
                        {
                            message[pointer] = (byte)receivedData;

                            if (pointer == length)
                            {
                                lock (receivedDataQueue)
                                {
                                    // length + 1 bytes are queued because indices 0 through length
                                    // are filled.
                                    for (int i = 0; i < length + 1; i++)
                                        receivedDataQueue.Enqueue(message[i]);
                                }
                                pointer = 0;
                                length = 0;
                            }
                            else
                            {
                                // Past index 7 the frame is dropped and reported through
                                // errorLogger. pointer 0 makes the next byte start a new frame.
                                if (++pointer > 7)
                                {
                                    pointer = 0;
                                    length = 0;
                                    game.errorLogger("WARDEN->UNITY MESSAGE OVERFLOW", false);
                                }
                            }

                        }
                    }
                    else
                    {
                        Thread.Sleep(20);  // Sleep 20 ms only if there's nothing to read
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error reading from serial port: " + thisPortName + ". Error: " + ex.Message);
                isRunning = false; // Stop the thread cleanly
                ScheduleReconnect();
            }
        }
        /// <summary>
        /// The count is read under the lock, but only whether it is non-zero is returned.
        /// </summary>
        public bool IsDataAvailable()
        {
            int arraySize = 0;
            lock (receivedDataQueue)
            {
                arraySize = receivedDataQueue.Count;
            }
            return arraySize > 0;
        }

        /// <summary>
        /// Returns 0 when empty, the same value as a real 0x00 byte, so callers need
        /// IsDataAvailable to tell the two apart.
        /// </summary>
        public byte ReceiveByte()
        {
            if (IsDataAvailable())
                return (receivedDataQueue.Dequeue());
            else
                return (0);
        }
    }

    // Boot info
    public static bool start_light_on = false;
    /// <summary>
    /// start_light_on and launch_light_on hold the wanted state of the two cabinet lights.
    /// set_cabinet_lights rebuilds its frame from both, so changing one resends the other.
    /// </summary>
    public static bool launch_light_on = false;
    /// <summary>
    /// Error score raised by comms_error and lowered by one per second by comms_monitor_coroutine.
    /// Going above 10 drops the connection.
    /// </summary>
    public static int comms_error_tracker = 0;
    public static Coroutine comms_monitor_coroutine_ptr;
    /// <summary>
    /// While this is non-null, comms_error still resets the score but leaves the port and
    /// hardware_connected alone.
    /// </summary>
    public static Coroutine reset_comms_coroutine_ptr = null;

    // Serial port and communications management class
    private static SerialCommunicationManager serialManager;

    // Legacy in-game connection
    public static pinballController game;
    /// <summary>
    /// Separate from serialManager.serialPort. Connect creates it unopened, and comms_error closes
    /// it and sets it to null.
    /// </summary>
    public static SerialPort serial;

    public static int light_count = 119;
    public static bool lightshowrunning = false;

    // Color palette
    public const byte palette_black = 0x00;
    /// <summary>
    /// Palette indexes fit in four bits, so palette_color_maker can pack two of them into one byte.
    /// </summary>
    public const byte palette_blue = 0x01;
    public const byte palette_green = 0x02;
    public const byte palette_orange = 0x03;
    public const byte palette_red = 0x04;
    public const byte palette_purple = 0x05;
    public const byte palette_yellow = 0x06;
    public const byte palette_white = 0x07;
    public const byte palette_light_blue = 0x08;
    public const byte palette_cutler_green = 0x09;
    public const byte palette_cyan = 0x0B;

    // Speed constants
    public const byte slow = 0x00;
    /// <summary>
    /// Speed byte sent as the last field of palette_blink_led and blink_led frames.
    /// </summary>
    public const byte medium = 0x01;
    public const byte fast = 0x02;

    // Emergency shutdown
    public static bool emergency_shutdown = false;

    // Switch memory
    public static List<int> keystates = new List<int>();

    // Switch count memory
    private static bool countActive = false;
    /// <summary>
    /// Per-switch edge counts for switches 0 to 95. updateSwitch adds to them only while
    /// countActive, and resetSwitchCounters clears them.
    /// </summary>
    public static int[] switchRising = new int[96];
    public static int[] switchFalling = new int[96];

    //What switches exist, send by WARDEN on boot
    public static bool[] switchExists = new bool[96];

    // Boot scan method
    private static int bootScans = 0;

    // Message debug
    static bool showQueuedMessage = false;

    // Servo position array
    private static byte[] servoPositions = new byte[8];
    /// <summary>
    /// keystates starts as 96 zeros, so updateSwitch can index any switch from 0 to 95 without
    /// growing the list. Every switch reads as low until a reply arrives.
    /// </summary>
    static Warden()
    {
        for (int i = 0; i < 96; i++)
            keystates.Add(0);
    }

        // Set the count status
    public static void setCountStatus(bool toWhat)
    {
        countActive = toWhat;
    }
    /// <summary>
    /// Stores the game link and resets boot state, then builds a manager at 115200 baud on the
    /// Linux device path or the given Windows port. Any other OS returns false. True means a
    /// manager exists, not that the port opened, because open errors are caught inside the manager,
    /// which keeps retrying.
    /// </summary>
    public static bool Connect(pinballController _game, string winCOMport = "COM4")
    {
        game = _game;
        // Each connection boots afresh.
        bootScans = 0;
        emergency_shutdown = false;
        serial = new SerialPort();

        try
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                serialManager = new SerialCommunicationManager("/dev/WARDEN", 115200, game);
                Debug.Log("Warden connected on Linux");
                return (true);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                serialManager = new SerialCommunicationManager(winCOMport, 115200, game);
                Debug.Log("Warden connected on Windows port " + winCOMport);
                return (true);
            }
        }
        catch (IOException)
        {
            // Only IOException is caught here. Other exceptions reach the caller.
            serial.Close();
            Debug.Log("Warden failed to connect");
        }

        return (false);
    }

    public static bool isConnected()
    {
        // Reflects the manager's isRunning, which is false while reconnecting and after shutdown.
        // Connect must have created the manager first.
        return (serialManager.isRunning);
    }

    /// <summary>
    /// Once started as a Unity coroutine, takes one point off comms_error_tracker per second. Only
    /// errors arriving faster than about one a second build the score past 10.
    /// </summary>
    public static IEnumerator comms_monitor_coroutine()
    {
        while (true)
        {
            if (comms_error_tracker > 0)
                --comms_error_tracker;
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Drives output 25 fully on (255) or off (0) through set_pwm.
    /// </summary>
    public static void GI(bool state)
    {
        if (state)
            set_pwm(25, 255);
        else
            set_pwm(25, 0);
    }

    //
    //Devices
    //
    public static void set_led_chain_length(byte bank_0_num_leds, byte bank_1_num_leds)
    {
        // One 0x9A frame per bank: bank number, then its LED count.
        warden_send(new byte[] { 0x3E, 0x9A, 0x00, bank_0_num_leds });
        warden_send(new byte[] { 0x3E, 0x9A, 0x01, bank_1_num_leds });
    }
    public static void crossfade_led(byte which, byte red_a, byte green_a, byte blue_a, byte red_b, byte green_b, byte blue_b, bool is_overlay = false)
    {
        // Packs 24-bit colour into one RRGGGBBB byte: the top 2 bits of red, top 3 of green and
        // top 3 of blue. Example: r=255, g=128, b=64 gives 0xC0 | 0x20 | 0x02 = 0xE2.
        red_a = (byte)(red_a & 0xC0);
        green_a = (byte)((green_a >> 2) & 0x38);
        blue_a = (byte)((blue_a >> 5));

        red_b = (byte)(red_b & 0xC0);
        green_b = (byte)((green_b >> 2) & 0x38);
        blue_b = (byte)((blue_b >> 5));

        // The overlay flag only picks the opcode, 0xB9 instead of 0xB8; the frame layout is the
        // same. The other LED helpers follow this pattern with their own opcode pairs.
        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xB9, which, (byte)(red_a | green_a | blue_a), (byte)(red_b | green_b | blue_b) });
        else
            warden_send(new byte[] { 0x3E, 0xB8, which, (byte)(red_a | green_a | blue_a), (byte)(red_b | green_b | blue_b) });
    }

    public static void crossfade_led(byte which, byte[] color_a, byte[] color_b, bool is_overlay = false)
    {
        // Each array needs at least three bytes, in red, green, blue order.
        crossfade_led(which, color_a[0], color_a[1], color_a[2], color_b[0], color_b[1], color_b[2], is_overlay);
    }

    /// <summary>
    /// The frame is LED index, howMany, then the packed colour. howMany defaults to 1.
    /// </summary>
    public static void breathe_led(byte which, byte r, byte g, byte b, byte howMany = 1, bool is_overlay = false)
    {
        r = (byte)(r & 0xC0);
        g = (byte)((g >> 2) & 0x38);
        b = (byte)((b >> 5));

        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xC5, which, howMany, (byte)(r | g | b) });
        else
            warden_send(new byte[] { 0x3E, 0xC4, which, howMany, (byte)(r | g | b) });
    }

    /// <summary>
    /// value is a palette byte, for example from palette_color_maker. It is sent unchanged,
    /// followed by the speed byte.
    /// </summary>
    public static void palette_blink_led(byte which, byte value, byte speed = medium, bool is_overlay = false)
    {
        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xB1, which, value, speed });
        else
            warden_send(new byte[] { 0x3E, 0xA0, which, value, speed });
    }

    public static void set_all_leds(byte r, byte g, byte b, bool is_overlay = false)
    {
        r = (byte)(r & 0xC0);
        g = (byte)((g >> 2) & 0x38);
        b = (byte)((b >> 5));

        // There is no LED index; the single packed colour applies to the whole set.
        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xAE, (byte)(r | g | b) });
        else
            warden_send(new byte[] { 0x3E, 0x9B, (byte)(r | g | b) });
    }

    public static void palette_chirp_led(byte which, byte value, bool is_overlay = false)
    {
        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xB2, which, value });
        else
            warden_send(new byte[] { 0x3E, 0xA4, which, value });
    }

    public static void chirp_led(byte which, byte r, byte g, byte b, bool is_overlay = false)
    {
        // Builds the same RRGGGBBB byte as the other helpers by OR-ing each part into zero.
        byte chirpValue = 0x00;

        chirpValue = (byte)(chirpValue | (r & 0xC0));
        chirpValue = (byte)(chirpValue | ((g >> 2) & 0x38));
        chirpValue = (byte)(chirpValue | ((b >> 5)));

        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xB3, which, chirpValue });
        else
            warden_send(new byte[] { 0x3E, 0xA3, which, chirpValue });
    }

    public static void chirp_led(byte which, byte[] color, bool is_overlay = false)
    {
        chirp_led(which, color[0], color[1], color[2], is_overlay);
    }

    public static byte palette_color_maker(byte color_1, byte color_2)
    {
        // First colour goes in the high nibble and the second in the low one. palette_blue and
        // palette_red give 0x14.
        return ((byte)((color_1 << 4) | color_2));
    }

    /// <summary>
    /// The frame order is index, howMany, packed colour, speed, which differs from the argument
    /// order.
    /// </summary>
    public static void blink_led(byte which, byte r, byte g, byte b, byte speed = medium, byte howMany = 1, bool is_overlay = false)
    {
        r = (byte)(r & 0xC0);
        g = (byte)((g >> 2) & 0x38);
        b = (byte)((b >> 5));

        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xC3, which, howMany, (byte)(r | g | b), speed });
        else
            warden_send(new byte[] { 0x3E, 0xC2, which, howMany, (byte)(r | g | b), speed });
    }

    /// <summary>
    /// Sends full 8-bit channels without packing. Here the overlay opcode is 0xB6 and the plain one
    /// is 0xB7.
    /// </summary>
    public static void breathe_led_full_color(byte which, byte r, byte g, byte b, bool is_overlay = false)
    {
        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xB6, which, r, g, b });
        else
            warden_send(new byte[] { 0x3E, 0xB7, which, r, g, b });
    }

    /// <summary>
    /// Full 8-bit channels with a count: the frame is index, howMany, r, g, b.
    /// </summary>
    public static void led_color_send(byte which, byte r, byte g, byte b, byte howMany = 1, bool is_overlay = false)
    {
        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xC7, which, howMany, r, g, b });
        else
            warden_send(new byte[] { 0x3E, 0xC6, which, howMany, r, g, b });
    }

    public static void rainbow_led(byte which, bool is_overlay = false)
    {
        if (is_overlay)
            warden_send(new byte[] { 0x3E, 0xAC, which });
        else
            warden_send(new byte[] { 0x3E, 0xAA, which });
    }

    //
    //Communications
    //
    public static void warden_send(params byte[] cmd)
    {
        // Three guards each log and drop the command: hardware not connected, emergency shutdown,
        // or a null command. A command that passes can still be dropped silently by SendCommand
        // while the manager is stopped or reconnecting.
        if (!game.hardware_connected)
        {
            Debug.LogError("Warden: Hardware not yet connected");
            return;
        }
        if (emergency_shutdown)
        {
            Debug.LogError("Warden: Can't send during emergency Shutdown");
            return;
        }
        if (cmd == null)
        {
            Debug.LogError("Warden: null command not sent");
            return;
        }

        serialManager.SendCommand(cmd);

    }

    /// <summary>
    /// Each call adds one point. On the eleventh point the score resets to 0, and unless
    /// reset_comms_coroutine_ptr is set, the static serial port is closed and hardware_connected is
    /// cleared, after which warden_send refuses every command.
    /// </summary>
    public static void comms_error()
    {
        comms_error_tracker++;

        if (comms_error_tracker > 10)
        {
            comms_error_tracker = 0;
            if (reset_comms_coroutine_ptr == null)
            {
                try
                {
                    // A failed close is only logged; the teardown carries on.
                    serial.Close();
                }
                catch
                {
                    Debug.LogError("Serial Close Failed");
                }

                game.hardware_connected = false;
                serial = null;
            }
        }
    }


    public static void set_switch_output(byte _switch, byte high_low)
    {
        warden_send(new byte[] { 0x3E, 0xBD, _switch, high_low });
    }

    //
    //Configuration functions
    //

    //Shut down Warden
    public static void shutdown()
    {
        // Servos 0 through 5 go through pinAPI.disableServo before the outputs are switched off.
        for (byte servo = 0; servo < 6; ++servo)
            pinAPI.disableServo(servo);
        disable_pwm();
        disable_48V();
        // Set only after the PWM and 48V commands are queued, because warden_send refuses
        // everything once this flag is true.
        emergency_shutdown = true;

        // Stop(true) marks the manager stopped for good, so no reconnect reopens the port
        // afterwards.
        serialManager.Stop(true);
        Debug.LogError("WARDEN: shutting down");
    }

    //Call Warden for Hardware and firmware version info
    //by calling these, Warden will initiate the bootup sequence
    public static void get_hardware_info()
    {
        // The reply comes back as version_data_return (0x97) and is checked in getThreadMessage.
        warden_send(new byte[] { 0x3E, 0x97 });
    }
    public static void get_firmware_info()
    {
        warden_send(new byte[] { 0x3E, 0x96 });
    }

    public static void resetSwitchCounters()
    {
        // Clears both counters for all 96 switches. keystates is left unchanged.
        for (int i = 0; i < 96; i++)
        {
            switchFalling[i] = 0;
            switchRising[i] = 0;
        }
    }
    public static void enable_slings()
    {
    }

    //Add an auto-replay rule
    public static void add_autoaction(byte whichSwitch, byte whichCoil, byte delay = 0)
    {
        // delay defaults to 0 and is sent as the last byte.
        warden_send(new byte[] { 0x3E, 0x92, whichSwitch, whichCoil, delay });
    }

    //Dump all active auto rules
    public static void clear_autoactions()
    {
        warden_send(new byte[] { 0x3E, 0x93 });
    }

    //Request input state of one or more switches
    public static void get_switch_state(byte which)
    {
        // The reply uses the same 0x98 opcode and is decoded as sw_read_match_closed in
        // getThreadMessage.
        warden_send(new byte[] { 0x3E, 0x98, which });
    }

    //Output/Configuration Functions
    public static void enable_48V()
    {
        warden_send(new byte[] { 0x3E, 0x8B });
    }

    public static void enable_pwm()
    {
        warden_send(new byte[] { 0x3E, 0x89 });
    }

    public static void disable_pwm()
    {
        // disable_pwm and disable_48V also write to game.display, so it must be set whenever
        // shutdown runs.
        game.display.Text("WARDEN: Disable PWM");
        warden_send(new byte[] { 0x3E, 0x8A });
    }

    public static void disable_48V()
    {
        game.display.Text("WARDEN: Disable 48V FET");
        warden_send(new byte[] { 0x3E, 0x8C });
    }

    public static void configure_coil(byte coil, byte pulse_ms, byte pulse_pwm, byte hold_ms, byte hold_pwm)
    {
        // Seven-byte frame: coil, then pulse time and strength, then hold time and strength.
        warden_send(new byte[] { 0x3E, 0x8F, coil, pulse_ms, pulse_pwm, hold_ms, hold_pwm });
    }

    //Output/Command functions
    public static void pulse_and_hold_extended(byte which, ushort holdTime)
    {
        // holdTime is sent big-endian, so 500 becomes 0x01, 0xF4.
        warden_send(new byte[] { 0x3E, 0xBF, which, (byte)(holdTime >> 8), (byte)(holdTime & 0xFF) });
    }
    public static void pulse(byte coil)
    {
        warden_send(new byte[] { 0x3E, 0x85, coil });
    }
    public static void pulse_for_ms(byte coil, byte ms)
    {
        warden_send(new byte[] { 0x3E, 0x84, coil, ms });
    }

    /// <summary>
    /// Below 256 this uses the one-byte 0x84 frame. Otherwise it uses 0xA6 with a big-endian
    /// two-byte time; for example, 1000 ms gives high 0x03 and low 0xE8.
    /// </summary>
    public static void pulse_for_ms(byte coil, uint ms)
    {
        if(ms < 256)
            warden_send(new byte[] { 0x3E, 0x84, coil, (byte)ms });
        else
        {
            byte high, low;
            
            high = (byte)(ms >> 8);
            low = (byte)(ms & 0x00FF);
            warden_send(new byte[] { 0x3E, 0xA6, coil, high, low});
        }
    }
    public static void pulse_and_hold(byte coil)
    {
        warden_send(new byte[] { 0x3E, 0xBA, coil });
    }

    public static void pulse_and_hold_indef(byte coil)
    {
        warden_send(new byte[] { 0x3E, 0xBB, coil });
    }

    //Control the cabinet's two switch lights
    public static void set_cabinet_lights()
    {
        // A set bit turns a light off: bit 0 is the start light and bit 1 the launch light, and
        // the upper six bits stay set. Both on gives 0xFC, both off gives 0xFF, and start on with
        // launch off gives 0xFE.
        byte lightValue = 0xFC;

        if (!start_light_on)
            lightValue = (byte)(lightValue | 0x01);
        if (!launch_light_on)
            lightValue = (byte)(lightValue | 0x02);

        warden_send(new byte[] { 0x3E, 0xBC, lightValue });
    }

    public static void set_start_light(bool on)
    {
        // Stores the new state, then resends both lights, since one frame always carries the two
        // together.
        start_light_on = on;
        set_cabinet_lights();
    }

    public static void set_launch_light(bool on)
    {
        launch_light_on = on;
        set_cabinet_lights();
    }

    public static void set_pwm(byte coil, byte pwm)
    {
        warden_send(new byte[] { 0x3E, 0x83, coil, pwm });
    }
    public static void pulse_for_ms_pwm(byte coil, byte ms, byte pwm)
    {
        warden_send(new byte[] { 0x3E, 0x95, coil, ms, pwm });
    }

    public static void configure_flipper(byte button, byte high_coil, byte low_coil, byte eos)
    {
        // Sends button, high_coil, low_coil and eos in one 0x90 frame, in that order.
        warden_send(new byte[] { 0x3E, 0x90, button, high_coil, low_coil, eos });
    }

    public static void disable_flippers()
    {
        warden_send(new byte[] { 0x3E, 0x8E });
    }


    //Fetch a coil's parameters (for debugging)
    public static void get_coil_config(byte _coil)
    {
        // The reply, 0xA8 with five payload bytes, is printed by getThreadMessage.
        warden_send(new byte[] { 0x3E, 0xA8, _coil });
    }

    //Set the debounce delay for an input
    public static void set_switch_debounce(byte _switch, byte _ms)
    {
        warden_send(new byte[] { 0x3E, 0xA5, _switch, _ms });
    }

    //Set the servo degrees (0x2D = stop. 0x00 = CW, 0x5A = CCW)
    public static void set_servo_degrees(byte servo, byte angle)
    {
        // The frame goes out first, then the angle is recorded. Because servo is a byte, only ids
        // 40 to 47 map into slots 0 to 7 of servoPositions.
        warden_send(new byte[] { 0x3E, 0x99, servo, angle });

        // -= 40 allows us to index the array to position 0 
        servo -= 40;

        servoPositions[servo] = angle;
    }

    public static void set_servo_degrees_360(byte servo, ushort value)
    {
        // Same frame shape as pulse_and_hold_extended: opcode 0xBF, id, value high byte, low byte.
        // No angle is recorded in servoPositions.
        warden_send(new byte[] { 0x3E, 0xBF, servo, (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF) });
     }
    
    // Exposing this so we can return it to collector upon request
    public static byte[] getServoLastPositions()
    {
        // Returns the live array, not a copy, so callers see later updates, and writes to it
        // change the stored values.
        return servoPositions;
    }

    //Set input inversion
    public static void invert_switch(byte num, bool is_inverted)
    {
        warden_send(new byte[] { 0x3E, 0xA1, num, (is_inverted == true) ? (byte)0x01 : (byte)0x00 });
    }


    //Switch states get placed into key states as 0 (low)  or 1 (high)
    //
    //But in the game making functions that use switch events had been
    //requesting _active and _inactive (string). Ultimately keeping on
    //with this is inefficient. It entailed doing ints to strings
    //cycling through strings to create lookup tables in object scripts
    //and then doing time consuming string to int conversions.
    //
    //So here I'm putting switch switch state updating here.
    //
    //In first make string, if the state is high, it's 1 and the string
    //"_active" is returned. If the state is low, it's 0 and the string
    //"_inactive" is returned. Other functions call this.

    public static (string, int) switchMakeString(int whichswitch, bool state)
    {
        // Writes the state to keystates and the counters, then returns the event without checking
        // whether the state changed.
        if (state)
        {
            updateSwitch(whichswitch, 1);           // Write the state
            return ("_active", whichswitch);        // Make the event
        }

        updateSwitch(whichswitch, 0);               // Write the state
        return ("_inactive", whichswitch);          // Make the event
    }

    // And in the overloaded version we're doing the same sort of thing
    public static (string, int) switchMakeString(int whichswitch, int value)
    {
        // Only builds the event. It leaves keystates alone because its caller in getThreadMessage
        // has already run updateSwitch.
        if (value != 0)
            return ("_active", whichswitch);        // Make the event
        else
            return ("_inactive", whichswitch);      // Make the event
    }

    public static void scheduleReconnect()
    {
        // Lets the game side force the manager's close-and-retry path.
        serialManager.ScheduleReconnect();
    }

    public static bool wardenHexDebugToggle()
    {
        return (serialManager.hexDebugToggle());
    }

    public static bool threadHexDebugToggle()
    {
        // Flips the flag that makes getThreadMessage log each reply it dequeues.
        showQueuedMessage = !showQueuedMessage;
        return (showQueuedMessage);
    }


    /// <summary>
    /// Polled from the game side. It returns null when there is no manager port or nothing is
    /// queued, and otherwise a list of switch events, which can be empty when no drained reply was
    /// a switch edge. Other replies act by side effect: logging, boot-scan counting, the firmware
    /// check, or a reconnect.
    /// </summary>
    public static List<(string, int)> getThreadMessage()
    {
        if (serialManager.serialPort == null)
            return (null);

        // The count is taken once, so replies that arrive during the loop wait for the next call.
        int messageCount = serialManager.IsDataAvailable();
        if (messageCount == 0)
            return (null);

        List<(string, int)> eventList = new List<(string key, int value)>();

        for (; messageCount > 0; messageCount--)
        {
            byte[] message = serialManager.ReceiveMessage();
            if (showQueuedMessage)
                Debug.Log("THREAD->UNITY: " + BitConverter.ToString(message));
            // Each dequeued reply goes to the log script before it is decoded.
            game.logScript.WardenLog(message);

            int index = 0;

            // message[0] is the opcode, and each ++index reads the next payload byte.
            switch (message[index])
            {
                case 0x01: // switch_closed
                    string state; int whicswitch;

                    (state, whicswitch) = switchMakeString((int)message[++index], true);
                    eventList.Add((state, whicswitch));
                    break;

                case 0x00: // switch_opened
                    (state, whicswitch) = switchMakeString((int)message[++index], false);
                    eventList.Add((state, whicswitch));
                    break;

                case 0x98:  // sw_read_match_closed
                    // The payload is the switch number, then a state byte; any non-zero state
                    // counts as high.
                    int switchNum = message[++index];
                    int switchState = message[++index];

                    bool statusChange = false;

                    if (switchState != 0)
                        statusChange = updateSwitch(switchNum, 1);
                    else
                        statusChange = updateSwitch(switchNum, 0);

                    // Once edges are on, only a reading that changes keystates makes an event.
                    // Before that, readings just fill keystates during the boot scans.
                    if (game.switchStatusCreatesEdges)
                    {
                        if (!statusChange)
                            break;

                        (state, whicswitch) = switchMakeString(switchNum, switchState);
                        eventList.Add((state, whicswitch));
                        break;
                    }
                    else
                    {
                        // Handle and count our Boot scans, 2 partial ones
                        // and finally the complete one.
                        if (switchNum == 95)
                        {
                            // Switch 95 is the last of the 96, so its reading marks the end of a
                            // scan pass. Passes 1 and 2 each raise machine_ready, and pass 2 turns
                            // edges on, so this branch is not reached again unless the game clears
                            // switchStatusCreatesEdges.
                            bootScans++;
                            if (bootScans < 3)
                            {
                                Debug.Log("WARDEN: Switch boot scan pass #" + bootScans + " complete");
                                game.callEvent("machine_ready", 0, null);
                                if (bootScans == 2)
                                    game.switchStatusCreatesEdges = true;

                            }
                        }
                    }
                    break;

                case 0xA8:  // cfg_coil_data_return
                    // The coil number is printed in decimal and the four settings in two-digit
                    // hex.
                    Debug.Log("### COIL CONFIGURATION ###" +
                       "\nCOIL: " + message[++index] +
                       "\nPULSE ms: " + message[++index].ToString("X2") +
                       "\nPULSE PWM: " + message[++index].ToString("X2") +
                       "\nHOLD ms: " + message[++index].ToString("X2") +
                       "\nHOLD PWM: " + message[++index].ToString("X2") + "\n");
                    break;

                // The payload is a zero-terminated ASCII name in message[1..7], so message[7] has
                // to be zero.
                case 0x97:  // version_data_return
                    // Ensure the message is 8 character including the end of its string
                    if ((message.Length < 8) || ((message[7] != 0)))
                    {
                        Debug.LogError("Warden Error: Bad hardware info string");
                        serialManager.ScheduleReconnect();
                        break;
                    }

                    // Find the zero terminator
                    int index2 = Array.IndexOf(message, (byte)0, 1); // Start searching at index 1

                    // The search starts at 1 to skip the opcode, and the first zero ends the name.
                    // A 6-character name followed by its zero at index 7 gives index2 = 7 and a
                    // string length of 6.
                    if (index2 == -1)
                    {
                        Debug.LogError("Warden Error: Missing zero terminator");
                        serialManager.ScheduleReconnect();
                        break;
                    }

                    // Extract the string portion (excluding null terminator)
                    string firmwareString = Encoding.ASCII.GetString(message, 1, index2 - 1);

                    // Proceed to bootstrap if correct firmware
                    if (firmwareString.Equals("WARDEN", StringComparison.Ordinal))
                        game.watchDogeResponse();
                    else
                    {
                        // A wrong name is handled like a malformed string: an error is logged and
                        // the port is closed and reopened through ScheduleReconnect.
                        Debug.LogError("Warden Error: Unexpected hardware info: " + firmwareString);
                        serialManager.ScheduleReconnect();
                    }
                    break;

                case 0xA2:  // error_report
                    // The single payload byte is the error code, logged in hex.
                    Debug.LogError("Warden Error: 0x" + message[++index].ToString("X2"));
                    break;

                default:
                    // Any other opcode is flagged through badMessageFlagThreads and produces no
                    // event.
                    game.badMessageFlagThreads();
                    break;
            }
        }

        return (eventList);
    }


    /// <summary>
    /// Stores the state and reports whether it differs from the stored value. Counting runs on
    /// every call while countActive, changed or not, so repeated readings of the same state also
    /// add to the counters. whichSwitch must be 0 to 95, the range of keystates.
    /// </summary>
    private static bool updateSwitch(int whichSwitch, int whatState)
    {
        bool stateChanged = false;

        // Write the current state of a switch to the keystate array
        if (keystates[whichSwitch] != whatState)
            stateChanged = true;

        keystates[whichSwitch] = whatState;

        // Only do switch counting if asked, obviously, 
        // currently not directly controllable in the script language
        if (countActive)
        {
            if (whatState == 0)
                ++switchFalling[whichSwitch];
            else
                ++switchRising[whichSwitch];
        }

        return(stateChanged);
    }
}
