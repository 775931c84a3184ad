// Stand-in for the game's server: an HTTP listener on 127.0.0.1, one POST a message (the serialized
// request in, the serialized reply out), everything kept in memory. Each area of the game answers its
// messages in its own file of this partial class, with a method `Message Answer(XMessage msg)` (found by
// the message's type); a message that needs a session gets `Account account` as a second parameter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GenericServer;

public partial class GameServer
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<Type, MethodInfo> answers = new Dictionary<Type, MethodInfo>();
    readonly object gate = new object();

    // Sessions: session id -> account. A login makes a new one.
    readonly Dictionary<int, Account> sessions = new Dictionary<int, Account>();
    int nextSessionId = 1;

    public string URL { get; private set; }

    // Starts listening on 127.0.0.1:port (port 0: a free one).
    public static GameServer Start(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var server = new GameServer();
        server.URL = "http://127.0.0.1:" + port + "/";
        server.listener.Prefixes.Add(server.URL);
        server.listener.Start();
        new Thread(server.Serve) { IsBackground = true, Name = "GameServer" }.Start();
        return server;
    }

    public void Stop()
    {
        listener.Close();
    }

    GameServer()
    {
        foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            var ps = m.GetParameters();
            if (m.Name == "Answer" && ps.Length >= 1 && typeof(Message).IsAssignableFrom(ps[0].ParameterType))
                answers[ps[0].ParameterType] = m;
        }
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        try
        {
            if (context.Request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 404;
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            Message reply = Reply(body);
            byte[] bytes = Encoding.UTF8.GetBytes(MessageSerializer.serialize(reply));
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer: " + e);
            try { context.Response.StatusCode = 500; } catch (Exception) { }
        }
        finally
        {
            try { context.Response.Close(); } catch (Exception) { }
        }
    }

    // The answer to one serialized request.
    public Message Reply(string request)
    {
        Message msg = MessageDeserializer.deserialize(request);
        if (msg == null) throw new InvalidDataException("not a message: " + request);
        MethodInfo answer;
        if (!answers.TryGetValue(msg.GetType(), out answer)) throw new NotSupportedException("no answer for " + msg.GetType().FullName);

        Message reply;
        lock (gate)
        {
            object[] args;
            if (answer.GetParameters().Length == 2)
            {
                Account account;
                if (!sessions.TryGetValue(((ToServerMessage)msg).sessionId, out account)) return new InvalidSessionMessage();
                args = new object[] { msg, account };
            }
            else args = new object[] { msg };
            try { reply = (Message)answer.Invoke(this, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
        reply.sequence = msg.sequence;
        return reply;
    }

    int NewSession(Account account)
    {
        int id = nextSessionId++;
        sessions[id] = account;
        return id;
    }

    // A server ends sessions (a restart, a timeout): the clients' next requests get InvalidSessionMessage.
    public void ExpireSessions()
    {
        lock (gate) sessions.Clear();
    }

    static T Refuse<T>(string error) where T : ReplyMessage, new()
    {
        T reply = new T();
        reply.error = error;
        return reply;
    }
}
