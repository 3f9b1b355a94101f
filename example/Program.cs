// The host: makes the start object on the engine stand-in, starts the content server stand-in, and runs the frame loop
// for the seconds given (default 10), printing what the game logs.
using System;
using System.Globalization;
using UnityEngine;

float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
using (var server = ContentServer.Server.Start())
{
    new GameObject("GameManager").AddComponent<GameManager>();
    Engine.Run(seconds);
}
Console.WriteLine("Example: ran " + seconds + " s of frames");
