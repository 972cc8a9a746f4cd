/*
 * Same two members as ServerMessageSend: a type string and copyToMessage.
 */
using PlayerIOClient;

public interface ServerRequestSend
{
    string type { get; }

    bool copyToMessage(Message msg);
}
