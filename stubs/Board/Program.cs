// Stand-in for an Arduino UNO or MEGA2560 board running the EFL firmware: reads the 25-byte frames that
// EFL.Controller sends from standard input and writes each reply to standard output. socat joins it to a
// pseudo-terminal that the library opens as its serial port (see stubs/board). Its argument: uno (default) or mega.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Board
{
    class Program
    {
        static bool mega;
        static int speed;
        static int acceleration;
        static long[] position = new long[7];
        static int[] level = new int[256];
        static int[] analog = new int[256];
        static byte[] eeprom;
        static Stream output = Console.OpenStandardOutput();

        static void Main(string[] args)
        {
            mega = args.Length > 0 && args[0] == "mega";
            eeprom = new byte[mega ? 4096 : 1024];
            for (int i = 0; i < eeprom.Length; i++)
                eeprom[i] = 255;

            Stream input = Console.OpenStandardInput();
            byte[] frame = new byte[25];
            while (true)
            {
                for (int got = 0; got < 25;)
                {
                    int n = input.Read(frame, got, 25 - got);
                    if (n == 0)
                        return;
                    got += n;
                }
                Answer(frame);
            }
        }

        // Field k (k = 0..5): a sign byte (1 = negative), then a 24-bit magnitude, high byte first.
        static int Field(byte[] frame, int k)
        {
            int value = Magnitude(frame, 4 * k + 2);
            return frame[4 * k + 1] == 1 ? -value : value;
        }

        static int Magnitude(byte[] frame, int first)
        {
            return (frame[first] << 16) | (frame[first + 1] << 8) | frame[first + 2];
        }

        static void Answer(byte[] frame)
        {
            switch (frame[0])
            {
                case 1:
                    Reply(mega ? 2 : 1);
                    break;
                case 2:
                    speed = Field(frame, 0);
                    Reply(1);
                    break;
                case 3:
                    acceleration = Field(frame, 0);
                    Reply(1);
                    break;
                case 4:
                    level[Field(frame, 0)] = Field(frame, 1);
                    Reply(1);
                    break;
                case 5:
                    Reply(level[Field(frame, 0)]);
                    break;
                case 6:
                    for (int k = 0; k < 6; k++)
                        position[k + 1] += Field(frame, k);
                    Reply(1);
                    break;
                case 7:
                    position[Magnitude(frame, 2)] = 0;
                    Reply(1);
                    break;
                case 8:
                    Line(speed);
                    break;
                case 9:
                    Line(acceleration);
                    break;
                case 10:
                    position[frame[1]] = frame[5] == 1 ? -Magnitude(frame, 2) : Magnitude(frame, 2);
                    Reply(1);
                    break;
                case 11:
                    Line(position[frame[1]]);
                    break;
                case 12:
                    Thread.Sleep(Field(frame, 0));
                    Reply(1);
                    break;
                case 13:
                    while (level[frame[4]] != frame[8])
                        Thread.Sleep(1);
                    Reply(1);
                    break;
                case 14:
                    eeprom[Magnitude(frame, 2)] = frame[1];
                    Reply(1);
                    break;
                case 15:
                    Reply(eeprom[Magnitude(frame, 2)]);
                    break;
                case 16:
                    Array.Clear(eeprom, 0, eeprom.Length);
                    Reply(1);
                    break;
                case 17:
                    analog[Field(frame, 0)] = Field(frame, 1);
                    Reply(1);
                    break;
                case 18:
                    Line(analog[Field(frame, 0)]);
                    break;
                case 19:
                    level[Magnitude(frame, 2)] = frame[1] == 1 ? 1 : 0;
                    Line(level[Magnitude(frame, 2)]);
                    break;
                case 20:
                    if (level[Field(frame, 4)] != Field(frame, 5))
                        position[Field(frame, 0)] += Field(frame, 3) == 1 ? -Field(frame, 1) : Field(frame, 1);
                    Reply(1);
                    break;
            }
        }

        static void Reply(int value)
        {
            output.WriteByte((byte)value);
            output.Flush();
        }

        // Decimal text ending "\r\n", as the firmware's Serial.println sends it.
        static void Line(long value)
        {
            byte[] text = Encoding.ASCII.GetBytes(value + "\r\n");
            output.Write(text, 0, text.Length);
            output.Flush();
        }
    }
}
