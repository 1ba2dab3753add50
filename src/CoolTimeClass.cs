/// <summary>
/// A data holder for an id with a current time and a maximum time; it has no behaviour.
/// </summary>
public class CoolTimeClass
{
  public int id;
  public float time;
  public float timeMax;
}
