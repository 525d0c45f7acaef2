// The start: boots the game as Unity would, then runs one command a line from standard input.
Host.Boot();
string line;
while ((line = System.Console.ReadLine()) != null) {
    Host.Run(line);
}
