/// <summary>
/// One board cell: row x, column y.
/// </summary>
public class BPoint {

	public int x;
	public int y;

	public BPoint(int x, int y){
		this.x = x;
		this.y = y;
	}
}
