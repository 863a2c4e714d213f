/// <summary>
/// One piece definition: its Block.rows x Block.cols matrix of filled (1) and empty (0) cells.
/// </summary>
public class BMatrix {

	int[,] matrix;

	public BMatrix(int[,] matrix){
		this.matrix = matrix;
	}

	public int[,] getMatrix(){
		return matrix;
	}
}
