public abstract class ServerRequestReceive
{
    protected ServerRequestReceive() { }
}
