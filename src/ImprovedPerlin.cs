// BlockCache declares a field of this and calls nothing on it.
public class ImprovedPerlin
{
}
