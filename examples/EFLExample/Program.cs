/*
 * Runs each EFL.Controller call once against the board on the serial port named by the first
 * argument, from EFLStart to EFLStop, and prints what each returns. Every call reports through one
 * shared reply variable that it overwrites by ref, so a read that follows a set replaces the set's
 * own reply before anything is printed.
 */
using System;

namespace EFLExample
{
    // Drives an EFL board on the serial port given as the argument: each job once, printing what comes back.
    class Program
    {
        static void Main(string[] args)
        {
            // With no argument this throws before any port is opened.
            string comPort = args[0];
            int reply = 0;
            int pinType = 0;
            long position = 0;
            object stopReply = null;
            EFL.Controller controller = new EFL.Controller();

            // The tests expect 1 from an UNO, 2 from a MEGA and -1 when no board answers; the
            // calls below run whatever it returns.
            controller.EFLStart(ref comPort, ref reply);
            Console.WriteLine("EFLStart: " + reply);

            controller.setSpeed(70000, ref reply);
            controller.getSpeed(ref reply);
            Console.WriteLine("setSpeed 70000, getSpeed: " + reply);
            controller.setAcceleration(1500, ref reply);
            controller.getAcceleration(ref reply);
            Console.WriteLine("setAcceleration 1500, getAcceleration: " + reply);

            // The last argument picks relative (0) or absolute (1), so after the second move the
            // loop prints the absolute targets, from -50 for axis 1 through 600 for axis 6.
            controller.moveAxis(100, 200, 300, 400, 500, 600, 0, ref reply);
            Console.WriteLine("moveAxis relative 100 200 300 400 500 600");
            controller.moveAxis(-50, 250, 300, 0, 1000, 600, 1, ref reply);
            Console.WriteLine("moveAxis absolute -50 250 300 0 1000 600");
            for (int axis = 1; axis <= 6; axis++)
            {
                controller.getPosition(axis, ref position);
                Console.WriteLine("getPosition " + axis + ": " + position);
            }

            controller.setPosition(2, -1234, ref reply);
            controller.getPosition(2, ref position);
            Console.WriteLine("setPosition 2 -1234, getPosition 2: " + position);

            controller.homeSearch(3, 1, 500, 20, 50, ref pinType, ref reply);
            controller.getPosition(3, ref position);
            Console.WriteLine("homeSearch 3: " + reply + ", getPosition 3: " + position);

            // Axis 1 stands at -50 here, so a probe that travels its full 400 steps toward
            // negative prints -450.
            controller.probeTuch(1, 400, 10, 1, 8, 1, ref reply);
            controller.getPosition(1, ref position);
            Console.WriteLine("probeTuch axis 1, 400 steps toward negative until pin 8 reads 1, getPosition 1: " + position);

            controller.setOutput(13, 1, ref reply);
            Console.WriteLine("setOutput 13 1: " + reply);
            controller.getInput(13, ref reply);
            Console.WriteLine("getInput 13: " + reply);
            controller.pullUpPin(7, 1, ref reply);
            Console.WriteLine("pullUpPin 7 on: " + reply);
            // Pin 13 was driven to 1 just above, which is the value this waits for.
            controller.waitInput(13, 1, ref reply);
            Console.WriteLine("waitInput 13 1: " + reply);

            controller.setAnalog(9, 180, ref reply);
            controller.getAnalog(9, ref reply);
            Console.WriteLine("setAnalog 9 180, getAnalog 9: " + reply);

            controller.waitTime(500, ref reply);
            Console.WriteLine("waitTime 500: " + reply);

            controller.setEEPROM(1000, 42, ref reply);
            controller.getEEPROM(1000, ref reply);
            Console.WriteLine("setEEPROM 1000 42, getEEPROM 1000: " + reply);
            // The tests expect the read after cleanEEPROM to give 0.
            controller.cleanEEPROM(ref reply);
            controller.getEEPROM(1000, ref reply);
            Console.WriteLine("cleanEEPROM, getEEPROM 1000: " + reply);

            controller.EFLStop(ref stopReply);
            Console.WriteLine("EFLStop: " + stopReply);
        }
    }
}
