// A recipe entry of the court's lists (a crafter entry or an upgrade entry).
public interface IRecipeEntry
{
}
