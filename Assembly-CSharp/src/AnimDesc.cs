// An animation step of a world object's renderer, stepped each frame until it is completed (see AnimDescBase).
public interface AnimDesc
{
    void Process(float time);
    bool IsCompleted(float time);
}
