// A court list the court window layout shows a filter text box for.
public interface IFilterable
{
    string FilterString { get; set; }
}
