// Something outside the UI (the world under the cursor) that can give the mouseover to show.
public interface NonUIMouseoverHandler
{
    Mouseover CheckForMouseover();
}
