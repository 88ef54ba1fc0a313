/*
 * Drives a motion and I/O board over a serial port using a fixed 25-byte command frame. Byte 0
 * holds the command code, and the other bytes carry up to six three-byte big-endian fields, some
 * preceded by a sign byte. EFLStart opens the port and must succeed before any other call, and
 * EFLStop closes it. Each command method clears or fully overwrites the shared send buffer,
 * discards pending serial data, writes the frame and spins until the board answers. It then reads
 * either one reply byte or one text line. The class also keeps its own per-axis position counters,
 * so calls on one instance must not overlap.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace EFL
{
    public class Controller
    {

        /// <summary>
        /// The single serial link to the board. EFLStart opens it and EFLStop closes it. Every
        /// other method writes to it directly, so it must be open, or SerialPort throws
        /// InvalidOperationException on Write.
        /// </summary>
        System.IO.Ports.SerialPort theController;

        /// <summary>
        /// The shared outgoing frame. It is allocated with 26 bytes, but every command writes only
        /// bytes 0 to 24, so index 25 is cleared and never sent.
        /// </summary>
        byte[] send;

        /// <summary>
        /// Host-side step counters for axes 1 to 6, in the order x, y, z, a, b, c, as setPosition
        /// and getPosition map axisNumber. EFLStart resets them to zero, moveAxis advances them,
        /// and setPosition and getPosition overwrite one of them.
        /// </summary>
        Int64 xposition;
        Int64 yposition;
        Int64 zposition;
        Int64 aposition;
        Int64 bposition;
        Int64 cposition;

        /// <summary>
        /// Holds the last values given to setSpeed and setAcceleration. Nothing here reads them
        /// back; getSpeed and getAcceleration ask the board instead.
        /// </summary>
        int spd;
        int acc;

        public Controller()
        {
            // Only builds the port object. PortName and BaudRate are set later by EFLStart, so no
            // I/O happens here.
            theController = new System.IO.Ports.SerialPort();
            send = new byte[26];
            // This timeout governs every ReadByte and ReadLine below. After a wait loop gives up,
            // the read blocks up to another 2000 ms and then throws TimeoutException if the board
            // still has sent nothing.
            theController.ReadTimeout = 2000;
        }
        /// <summary>
        /// Handshake: it opens comPort, sends command 1 with an all-zero payload, and stores the
        /// board's single answer byte in reply. Only 1 and 2 produce the detection message. A port
        /// that is already open, or a board that is silent for 2000 ms, produces the failure
        /// message.
        /// </summary>
        public void EFLStart(ref string comPort, ref int reply)
        {
            xposition = 0;
            yposition = 0;
            zposition = 0;
            aposition = 0;
            bposition = 0;
            cposition = 0;

            // The board must use the same rate. Since BaudRate is set before the IsOpen check, it
            // also changes the rate on a port that is already open.
            theController.BaudRate = 57600;

            Boolean condicion = false;
            // Starts as -1 so that a caller can tell "no answer" apart from a real board code. It
            // stays -1 when the port was already open or the wait timed out.
            reply = -1;

            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 1;

            // When the port is already open, nothing is sent. condicion then stays false, so the
            // failure message is shown even though the link may still be usable.
            if (!theController.IsOpen)
            {
                theController.PortName = comPort;
                theController.Open();
                // Open throws if the named port does not exist or is taken, so any failure before
                // the wait loop ends the call with an exception instead of a message.
                theController.Write(send, 0, 25);
                DateTime tiempo1 = DateTime.Now;
                condicion = true;
                // Busy-waits with no sleep until at least one byte arrives or 2000 ms pass.
                // Duration() makes the elapsed time positive even if the clock moves backwards.
                while (theController.BytesToRead == 0)
                {
                    if (DateTime.Now.Subtract(tiempo1).Duration().TotalMilliseconds > 2000)
                    {
                        condicion = false;
                        break;
                    }
                }
                // On timeout the port is closed again, so a later EFLStart call gets past the
                // IsOpen check and can retry the handshake.
                if (condicion)
                    reply = theController.ReadByte();
                else
                    theController.Close();
            }

            // Any answer byte other than 1 or 2 leaves the port open and shows no message at all,
            // but reply still carries that byte.
            if (reply == 1)
                Interaction.MsgBox("Arduino UNO board detected and opened.");
            if (reply == 2)
                Interaction.MsgBox("Arduino MEGA2560 board detected and opened.");
            if (condicion == false)
                Interaction.MsgBox("No Arduino board detected, or EFL program is not loaded, or it is already open! (Make sure that pin A0 is connected to 5v)");
        }
        /// <summary>
        /// Sends command 1's sibling, command 2, with speed as a three-byte unsigned field in bytes
        /// 2 to 4. It stores the value in spd and returns the board's single reply byte.
        /// </summary>
        public void setSpeed(int speed, ref int reply)
        {
            spd = speed;

            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 2;

            send[1] = 0;
            // Three-byte big-endian split. For speed 70000 the bytes are floor(70000/65536)%256 =
            // 1, floor(70000/256)%256 = 17 and 70000%256 = 112, because 65536 + 17*256 + 112 =
            // 70000. Values above 16,777,215 keep only their low 24 bits.
            send[2] = (byte)Math.Round(((Conversion.Int(speed / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(speed / 256.0) % 256)));
            send[4] = (byte)((speed % 256));

            // Clearing both buffers first makes sure the byte read afterwards answers this frame.
            // This matters because moveAxis and probeTuch leave their answer byte unread.
            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            // The empty loop spins for up to 2000 ms waiting for the first reply byte. It falls
            // through on timeout too, which leaves ReadByte to wait out ReadTimeout.
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Same frame layout and reply handling as setSpeed, but with command code 3. The value is
        /// kept in acc.
        /// </summary>
        public void setAcceleration(int acceleration, ref int reply)
        {
            acc = acceleration;

            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 3;
            send[1] = 0;
            send[2] = (byte)Math.Round(((Conversion.Int(acceleration / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(acceleration / 256.0) % 256)));
            send[4] = (byte)((acceleration % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;

            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Closes the port without sending anything to the board. reply is boxed as the integer 1
        /// whatever the port's earlier state.
        /// </summary>
        public void EFLStop(ref object reply)
        {
            theController.Close();
            reply = 1;
        }
        /// <summary>
        /// Command 4 with two unsigned three-byte fields: outputNumber in bytes 2 to 4 and
        /// condition in bytes 6 to 8. Bytes 1 and 5, which serve as sign slots in moveAxis, are
        /// left at zero.
        /// </summary>
        public void setOutput(int outputNumber, int condition, ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 4;
            send[1] = 0;
            send[2] = (byte)Math.Round(((Conversion.Int(outputNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(outputNumber / 256.0) % 256)));
            send[4] = (byte)((outputNumber % 256));
            send[5] = 0;
            send[6] = (byte)Math.Round(((Conversion.Int(condition / 65536.0) % 256)));
            send[7] = (byte)Math.Round(((Conversion.Int(condition / 256.0) % 256)));
            send[8] = (byte)((condition % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 5 with inputNumber as a three-byte field. reply receives the one byte the board
        /// answers with.
        /// </summary>
        public void getInput(int inputNumber, ref int reply)
        {

            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 5;
            send[1] = 0;
            send[2] = (byte)Math.Round(((Conversion.Int(inputNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(inputNumber / 256.0) % 256)));
            send[4] = (byte)((inputNumber % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 6 carrying one signed step count per axis. type 1 treats the six arguments as
        /// absolute targets, and any other type treats them as relative moves. The cached positions
        /// are updated before sending, and the method returns once the board sends its first byte.
        /// </summary>
        public void moveAxis(int axis1, int axis2, int axis3, int axis4, int axis5, int axis6, int type, ref int reply)
        {
            Int64 tempi64;

            // Set to 1 in advance because this method never reads the board's answer byte. The
            // caller always sees 1.
            reply = 1;

            // Mutlak hedefe gitmede konum degiskenlerini hedefe esitliyorum.
            if (type == 1)
            {
                // Absolute mode turns each target into a delta from the cached position. For
                // example, with xposition 100 and axis1 250, the frame carries 150 and xposition
                // becomes 250. The Int64 difference is cast back to int before encoding.
                tempi64 = axis1;
                axis1 = (int)(axis1 - xposition);
                xposition = tempi64;

                tempi64 = axis2;
                axis2 = (int)(axis2 - yposition);
                yposition = tempi64;

                tempi64 = axis3;
                axis3 = (int)(axis3 - zposition);
                zposition = tempi64;

                tempi64 = axis4;
                axis4 = (int)(axis4 - aposition);
                aposition = tempi64;

                tempi64 = axis5;
                axis5 = (int)(axis5 - bposition);
                bposition = tempi64;

                tempi64 = axis6;
                axis6 = (int)(axis6 - cposition);
                cposition = tempi64;
            }
            else
            {
                // Relative mode sends the arguments unchanged and just accumulates them. For
                // example, xposition 250 with axis1 -50 leaves xposition at 200.
                xposition = xposition + axis1;
                yposition = yposition + axis2;
                zposition = zposition + axis3;
                aposition = aposition + axis4;
                bposition = bposition + axis5;
                cposition = cposition + axis6;
            }
            // Each axis uses four bytes: a sign byte (1 for negative), then the magnitude as three
            // big-endian bytes. For example, -300 gives 1, 0, 1, 44, since 300 = 256 + 44. Axes
            // take bytes 1–4, 5–8, 9–12, 13–16, 17–20 and 21–24.
            tempi64 = axis1;

            send[0] = 6;
            send[1] = 0;
            if (tempi64 < 0)
            {
                send[1] = 1;
                tempi64 = 0 - tempi64;
            }
            send[2] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[4] = (byte)((tempi64 % 256));


            tempi64 = axis2;

            send[5] = 0;
            if (tempi64 < 0)
            {
                send[5] = 1;
                tempi64 = 0 - tempi64;
            }
            send[6] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[7] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[8] = (byte)((tempi64 % 256));



            tempi64 = axis3;

            send[9] = 0;
            if (tempi64 < 0)
            {
                send[9] = 1;
                tempi64 = 0 - tempi64;
            }

            send[10] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[11] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[12] = (byte)((tempi64 % 256));

            tempi64 = axis4;

            send[13] = 0;
            if (tempi64 < 0)
            {
                send[13] = 1;
                tempi64 = 0 - tempi64;
            }

            send[14] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[15] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[16] = (byte)((tempi64 % 256));

            tempi64 = axis5;

            send[17] = 0;
            if (tempi64 < 0)
            {
                send[17] = 1;
                tempi64 = 0 - tempi64;
            }

            send[18] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[19] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[20] = (byte)((tempi64 % 256));


            tempi64 = axis6;

            send[21] = 0;
            if (tempi64 < 0)
            {
                send[21] = 1;
                tempi64 = 0 - tempi64;
            }

            send[22] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[23] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[24] = (byte)((tempi64 % 256));


            // No clearing loop precedes this frame because all 25 bytes were just assigned.
            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            // Spins with no deadline until the board sends a byte, so a silent board blocks the
            // caller forever. The byte itself stays in the input buffer until the next command's
            // DiscardInBuffer drops it.
            do
            {

            } while (theController.BytesToRead == 0);
        }
        /// <summary>
        /// Command 20, using the same six sign-and-magnitude fields as moveAxis: axisNumber,
        /// distance, PulseWidth, direction, pinNumber and PinStatus, in that order. Like moveAxis,
        /// it presets reply to 1, waits without a deadline and leaves the answer byte unread.
        /// </summary>
        public void probeTuch(int axisNumber, int distance, int PulseWidth, int direction, int pinNumber, int PinStatus, ref int reply)
        {
            Int64 tempi64;

            reply = 1;


            // A negative argument sets the sign byte of its field and sends its magnitude. This
            // applies even to fields such as axisNumber, so the board always receives four bytes
            // per argument.
            tempi64 = axisNumber;

            send[0] = 20;
            send[1] = 0;
            if (tempi64 < 0)
            {
                send[1] = 1;
                tempi64 = 0 - tempi64;
            }
            send[2] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[4] = (byte)((tempi64 % 256));


            tempi64 = distance;

            send[5] = 0;
            if (tempi64 < 0)
            {
                send[5] = 1;
                tempi64 = 0 - tempi64;
            }
            send[6] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[7] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[8] = (byte)((tempi64 % 256));



            tempi64 = PulseWidth;

            send[9] = 0;
            if (tempi64 < 0)
            {
                send[9] = 1;
                tempi64 = 0 - tempi64;
            }

            send[10] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[11] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[12] = (byte)((tempi64 % 256));

            tempi64 = direction;

            send[13] = 0;
            if (tempi64 < 0)
            {
                send[13] = 1;
                tempi64 = 0 - tempi64;
            }

            send[14] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[15] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[16] = (byte)((tempi64 % 256));

            tempi64 = pinNumber;

            send[17] = 0;
            if (tempi64 < 0)
            {
                send[17] = 1;
                tempi64 = 0 - tempi64;
            }

            send[18] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[19] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[20] = (byte)((tempi64 % 256));


            tempi64 = PinStatus;

            send[21] = 0;
            if (tempi64 < 0)
            {
                send[21] = 1;
                tempi64 = 0 - tempi64;
            }

            send[22] = (byte)Math.Round(((Conversion.Int(tempi64 / 65536.0) % 256)));
            send[23] = (byte)Math.Round(((Conversion.Int(tempi64 / 256.0) % 256)));
            send[24] = (byte)((tempi64 % 256));


            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            // Spins with no time limit until the first answer byte arrives; the byte is not
            // consumed here.
            do
            {

            } while (theController.BytesToRead == 0);
        }

        /// <summary>
        /// Command 7 with four unsigned fields: axisNumber, forwardSpeed, backwardSteps and
        /// fineSpeed. Byte 1 carries the direction flag and byte 17 carries pintype. It then waits
        /// with no deadline and returns the single reply byte.
        /// </summary>
        public void homeSearch(int axisNumber, int direction, int forwardSpeed, int backwardSteps, int fineSpeed, ref int pintype, ref int reply)
        {


            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 7;
            send[1] = 0;
            // Only direction == 1 sets the flag. Every other value, including -1 or 2, is sent as
            // 0.
            if (direction == 1)
                send[1] = 1;
            send[2] = (byte)Math.Round(((Conversion.Int(axisNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(axisNumber / 256.0) % 256)));
            send[4] = (byte)((axisNumber % 256));
            send[5] = 0;
            send[6] = (byte)Math.Round(((Conversion.Int(forwardSpeed / 65536.0) % 256)));
            send[7] = (byte)Math.Round(((Conversion.Int(forwardSpeed / 256.0) % 256)));
            send[8] = (byte)((forwardSpeed % 256));
            send[9] = 0;
            send[10] = (byte)Math.Round(((Conversion.Int(backwardSteps / 65536.0) % 256)));
            send[11] = (byte)Math.Round(((Conversion.Int(backwardSteps / 256.0) % 256)));
            send[12] = (byte)((backwardSteps % 256));
            send[13] = 0;
            send[14] = (byte)Math.Round(((Conversion.Int(fineSpeed / 65536.0) % 256)));
            send[15] = (byte)Math.Round(((Conversion.Int(fineSpeed / 256.0) % 256)));
            send[16] = (byte)((fineSpeed % 256));
            // pintype is taken by ref but only read, and only its low byte is sent.
            send[17] = (byte)pintype;

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            // No deadline, so the call blocks until the board answers, however long that takes.
            // ReadByte then finds the byte already waiting.
            do
            {

            } while (theController.BytesToRead == 0);
            reply = theController.ReadByte();

        }
        /// <summary>
        /// Command 8 with an empty payload. Unlike the byte-reply commands, the board answers with
        /// a text line that is parsed as an integer.
        /// </summary>
        public void getSpeed(ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 8;

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            // ReadLine collects text up to the port's NewLine and is bound by ReadTimeout.
            // Conversions.ToInteger throws if the text is not numeric.
            reply = Conversions.ToInteger(theController.ReadLine());
        }
        public void getAcceleration(ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 9;

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = Conversions.ToInteger(theController.ReadLine());
        }
        /// <summary>
        /// Command 10. It overwrites the cached counter for axisNumber 1 to 6 and sends the new
        /// position to the board. Other axis numbers are still sent, but no cache entry changes.
        /// </summary>
        public void setPosition(int axisNumber, Int64 position, ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 10;

            // The axis number goes in byte 1 as a raw byte, not as a three-byte field.
            send[1] = (byte)axisNumber;
            // The cache receives the signed value before the sign is stripped below, so moveAxis
            // later computes absolute deltas from this exact number.
            if (axisNumber == 1)
                xposition = position;
            else if (axisNumber == 2)
                yposition = position;
            else if (axisNumber == 3)
                zposition = position;
            else if (axisNumber == 4)
                aposition = position;
            else if (axisNumber == 5)
                bposition = position;
            else if (axisNumber == 6)
                cposition = position;
            // Here the sign flag sits in byte 5, after the magnitude bytes 2 to 4. For example,
            // -500 sends byte 5 = 1 and bytes 2 to 4 = 0, 1, 244.
            if (position < 0)
            {
                send[5] = 1;
                position = 0 - position;
            }
            // position is Int64, so only its low 24 bits of magnitude survive the three-byte
            // split.
            send[2] = (byte)Math.Round(((Conversion.Int(position / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(position / 256.0) % 256)));
            send[4] = (byte)((position % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = theController.ReadByte();

        }
        /// <summary>
        /// Command 11 asks the board for one axis's position as a text line. It stores the result
        /// in position and in the matching cached counter, which resyncs the host-side value used
        /// by absolute moves.
        /// </summary>
        public void getPosition(int axisNumber, ref Int64 position)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 11;
            send[1] = (byte)axisNumber;

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);



            // Val parses the leading numeric part of the line, so "1234" gives 1234 and text with
            // no leading number gives 0. That 0 then also overwrites the cache below.
            position = (Int64)Math.Round(Conversion.Val(theController.ReadLine()));


            if (axisNumber == 1)
                xposition = position;
            else if (axisNumber == 2)
                yposition = position;
            else if (axisNumber == 3)
                zposition = position;
            else if (axisNumber == 4)
                aposition = position;
            else if (axisNumber == 5)
                bposition = position;
            else if (axisNumber == 6)
                cposition = position;
        }

        /// <summary>
        /// Command 12 with millisecond as a three-byte unsigned field. The method waits with no
        /// deadline and returns the single reply byte.
        /// </summary>
        public void waitTime(int millisecond, ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 12;

            send[1] = 0;
            send[2] = (byte)Math.Round(((Conversion.Int(millisecond / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(millisecond / 256.0) % 256)));
            send[4] = (byte)(millisecond % 256);

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            // The host side sets no upper limit here, so the call lasts as long as the board takes
            // to answer.
            do
            {

            } while (theController.BytesToRead == 0);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 13. The input number and the condition are written as single bytes into bytes 4
        /// and 8, the low bytes of the same slots setOutput uses. The higher bytes stay zero. The
        /// method waits without a deadline and returns the reply byte.
        /// </summary>
        public void waitInput(int inputNumber, int condition, ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 13;
            // Unlike getInput, the number is not split across three bytes, so bytes 2 and 3 are
            // always zero.
            send[4] = (byte)inputNumber;
            send[8] = (byte)condition;

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            do
            {

            } while (theController.BytesToRead == 0);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 14 writes one byte value at byteNumber. An out-of-range value shows a message
        /// box and returns before anything is sent, leaving reply unchanged.
        /// </summary>
        public void setEEPROM(int byteNumber, int value, ref int reply)
        {
            // Checked on the host because value travels in a single byte. Anything outside 0 to
            // 255 could not be represented in byte 1.
            if (value < 0 || value > 255)
            {
                Interaction.MsgBox("Value range is 0-255, out of range!", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, "Error!");
                return;
            }

            // Value araligi 0-255 arasinda olmali.
            // Address araligi Mega icin 0-4095 Uno icin 0-1023.

            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 14;
            // The value uses byte 1, and the address uses the usual three-byte field in bytes 2 to
            // 4.
            send[1] = (byte)value;
            send[2] = (byte)Math.Round(((Conversion.Int(byteNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(byteNumber / 256.0) % 256)));
            send[4] = (byte)((byteNumber % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 15 with byteNumber as a three-byte field. Byte 1 stays zero.
        /// </summary>
        public void getEEPROM(int byteNumber, ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 15;
            send[2] = (byte)Math.Round(((Conversion.Int(byteNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(byteNumber / 256.0) % 256)));
            send[4] = (byte)((byteNumber % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            // reply gets the single byte the board sends back, or ReadByte throws after
            // ReadTimeout if the 2000 ms wait ended empty.
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 16 with no payload. The call waits with no deadline, then returns the reply
        /// byte.
        /// </summary>
        public void cleanEEPROM(ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 16;

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            // With no time limit, the caller stays blocked until the board replies.
            do
            {

            } while (theController.BytesToRead == 0);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 17, built exactly like setOutput: outputNumber in bytes 2 to 4 and value in
        /// bytes 6 to 8. It returns one reply byte.
        /// </summary>
        public void setAnalog(int outputNumber, int value, ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 17;
            send[1] = 0;
            send[2] = (byte)Math.Round(((Conversion.Int(outputNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(outputNumber / 256.0) % 256)));
            send[4] = (byte)((outputNumber % 256));
            send[5] = 0;
            send[6] = (byte)Math.Round(((Conversion.Int(value / 65536.0) % 256)));
            send[7] = (byte)Math.Round(((Conversion.Int(value / 256.0) % 256)));
            send[8] = (byte)((value % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            reply = theController.ReadByte();
        }
        /// <summary>
        /// Command 18 with inputNumber as a three-byte field. The answer comes back as a text line,
        /// not a byte.
        /// </summary>
        public void getAnalog(int inputNumber, ref int reply)
        {

            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 18;
            send[1] = 0;
            send[2] = (byte)Math.Round(((Conversion.Int(inputNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(inputNumber / 256.0) % 256)));
            send[4] = (byte)((inputNumber % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            // The line is converted with Conversions.ToInteger, which throws on non-numeric text.
            // ReadLine throws TimeoutException if no full line arrives within ReadTimeout.
            reply = Conversions.ToInteger(theController.ReadLine());
        }
        /// <summary>
        /// Command 19: pinNumber as a three-byte field, with state as a raw byte in slot 1. Unlike
        /// most setters, it reads a text line as its reply.
        /// </summary>
        public void pullUpPin(int pinNumber, int state, ref int reply)
        {
            for (int i = 0; i <= 25; i++)
                send[i] = 0;

            send[0] = 19;
            // Only the low byte of state is sent. Callers needing more than one byte of state
            // cannot express it in this frame.
            send[1] = (byte)state;
            send[2] = (byte)Math.Round(((Conversion.Int(pinNumber / 65536.0) % 256)));
            send[3] = (byte)Math.Round(((Conversion.Int(pinNumber / 256.0) % 256)));
            send[4] = (byte)((pinNumber % 256));

            theController.DiscardInBuffer();
            theController.DiscardOutBuffer();
            theController.Write(send, 0, 25);
            DateTime tiempo1 = DateTime.Now;
            do
            {

            } while (theController.BytesToRead == 0 && DateTime.Now.Subtract(tiempo1).TotalMilliseconds <= 2000);
            // Parsed the same way as getSpeed's reply, so a non-numeric answer line throws instead
            // of returning.
            reply = Conversions.ToInteger(theController.ReadLine());
        }
    }
}
