using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

/// <summary>The second player: a raw socket client of the server stand-in, bound to a new device.</summary>
public class Peer
{
    private readonly NetworkStream stream;
    private readonly StreamReader reader;

    public Peer()
    {
        stream = new TcpClient("127.0.0.1", 8000).GetStream();
        stream.ReadTimeout = 15000;
        reader = new StreamReader(stream);
        send("{\"do\":0,\"deviceId\":\"" + Guid.NewGuid() + "\"}");
        read(0);
        Play.open.Add(this);
    }

    public void send(string json)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(json + "^\n");
        stream.Write(bytes, 0, bytes.Length);
    }

    /// <summary>The next message with that "do"; the others are skipped.</summary>
    public JsonElement read(int doId)
    {
        while (true)
        {
            JsonElement message = JsonDocument.Parse(reader.ReadLine().TrimEnd('^')).RootElement;
            if (message.GetProperty("do").GetInt32() == doId)
                return message;
        }
    }

    public void step(int type, string boomXY, string newBombs, string grid)
    {
        send("{\"do\":5,\"type\":" + type + ",\"boomXY\":\"" + boomXY + "\",\"newBombsColorIndex\":\"" + newBombs + "\",\"grid\":\"" + grid + "\"}");
    }
}
