// The start: builds the scene, then takes a command a line from standard input (see README.md).
using System;

MainController game = Scene.Build();
Scene.Run(0.5f);
Scene.Print(game);
string line;
while ((line = Console.ReadLine()) != null && Scene.Command(game, line))
    Scene.Print(game);
