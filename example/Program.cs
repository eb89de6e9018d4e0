// Example host program: reads the player's commands from standard input, one a line, and prints what each did.
using System;

var session = new Session();
Console.Write(session.StartOutput);
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.Write(session.Execute(line));
}
