// Stand-in for the chat server: speaks the module's protocol on 127.0.0.1:9924, where one read
// of up to 1024 bytes is one message. Not the real server.
using System.Net;
using System.Net.Sockets;
using System.Text;

var players = new List<Player>();
var listener = new TcpListener(IPAddress.Loopback, 9924);
listener.Start();
Console.WriteLine("Chat server listening on 127.0.0.1:9924");

while (true)
{
    var player = new Player(listener.AcceptTcpClient());
    lock (players) players.Add(player);
    new Thread(() => Serve(player)).Start();
}

void Serve(Player player)
{
    try
    {
        var buffer = new byte[1024];
        int count;
        while ((count = player.Stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            var message = Encoding.UTF8.GetString(buffer, 0, count);
            Console.WriteLine(player.Name + " sent: " + message);
            var fields = message.Split("|+|");
            switch (fields[0])
            {
                case "::5" or "::1":
                    break;
                case "::0" when fields.Length > 1:
                    player.Name = fields[1];
                    break;
                case "::2":
                    return;
                case "::3":
                    player.Send("Players online: " + Online().Length);
                    break;
                case "::4":
                    player.Send("Online: " + string.Join(", ", Online().Select(p => p.Name)));
                    break;
                case "::6" when fields.Length > 2:
                    var recipient = Find(fields[1]);
                    if (recipient == null)
                        player.Send(fields[1] + " is not online.");
                    else
                        recipient.Send("[PM] " + player.Name + ": " + fields[2]);
                    break;
                case "::7" when fields.Length > 1:
                    foreach (var other in Online().Where(p => p != player))
                        other.Send("[EVENT] " + player.Name + ": " + fields[1]);
                    break;
                case "::8" when fields.Length > 3:
                    var receiver = Find(fields[2]);
                    if (receiver == null)
                    {
                        player.Send(fields[2] + " is not online.");
                        break;
                    }

                    receiver.Send(player.Name + " sends you " + fields[3] +
                                  " gold. Type /acceptmoney within 15 seconds to take it.");
                    // A pause keeps the offer a message of its own.
                    Thread.Sleep(500);
                    receiver.Send("|+| Money " + fields[3]);
                    break;
                default:
                    foreach (var other in Online())
                        other.Send(player.Name + ": " + message);
                    break;
            }
        }
    }
    catch (IOException)
    {
    }
    finally
    {
        lock (players) players.Remove(player);
        player.Connection.Close();
        Console.WriteLine(player.Name + " left");
    }
}

Player[] Online()
{
    lock (players) return players.ToArray();
}

Player? Find(string name) => Online().FirstOrDefault(p => p.Name == name);

class Player(TcpClient connection)
{
    public readonly TcpClient Connection = connection;
    public readonly NetworkStream Stream = connection.GetStream();
    public string Name = connection.Client.RemoteEndPoint!.ToString()!;

    public void Send(string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        try
        {
            lock (this) Stream.Write(bytes, 0, bytes.Length);
        }
        catch (IOException)
        {
        }
    }
}
