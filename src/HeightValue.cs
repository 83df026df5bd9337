/// <summary>
/// Plain pair of a height and a weight, both set by the constructor.
/// </summary>
public class HeightValue
{
    public float height;
    public float weight;

    public HeightValue(float height, float weight)
    {
        this.height = height;
        this.weight = weight;
    }
}
