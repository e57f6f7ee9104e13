/// <summary>
/// One row of the car table (Resources Config/car), as DataModel.ReadCarCfg fills it.
/// </summary>
public class CarCfg
{
    public int id;
    public int life;
    public int coin;
    public int ads;
}
