/*
 * Builds pieces from shapes stored as XML. Build parses the shape whose position among the root
 * element's children equals type, keeps it in bMatrixs and spawns one piece from it.
 * CreateBlockRandom spawns further pieces from the kept shapes, each with a random sprite and the
 * given listener.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BlockBlastCreater : MonoBehaviour {

	public TextAsset blockBlast;
	public GameObject blockPrefab;

	List<BMatrix> bMatrixs;

	public Sprite[] blockSprites;

	public int type = 1;

	void Awake(){
		bMatrixs = new List<BMatrix>();
	}

	public void Build(){
		XmlDocument document = new XmlDocument();
		document.XmlResolver = null;
		document.LoadXml(blockBlast.text);

		XmlNodeList nodes = document.ChildNodes.Item(0).ChildNodes;

		int count = nodes.Count;
		for (int k = 0; k < count; k++) {
			// Only the node at index type is parsed; all others are skipped.
			if(k == type){
				XmlNode node = nodes[k];
				// Value holds comma-separated rows of digits, e.g. "01100,00100" gives two rows;
				// there may be at most Block.rows rows, each with at least Block.cols characters.
				string value = node.Attributes["Value"].Value;
				string[] lines = value.Split(new char[]{','});

				int[,] matrix = new int[Block.rows, Block.cols];

				for (int i = 0; i < lines.Length; i++) {
					string line = lines[i];
					for (int j = 0; j < Block.cols; j++) {
						// Each character is parsed as one digit.
						matrix[i, j] = int.Parse(line[j] + string.Empty);
					}
				}

				bMatrixs.Add(new BMatrix(matrix));
				CreateBlock(matrix);
			}
		}
	}

	public void CreateBlockRandom(Block.IBlockListener blockListener){
		// Picks from the definitions Build has parsed so far, so Build must run first.
		Block block = CreateBlock(bMatrixs[Random.Range(0, bMatrixs.Count)].getMatrix());
		block.setBlockListener(blockListener);
	}

	Block CreateBlock(int[,] matrix){
		GameObject blockObject = Instantiate(blockPrefab) as GameObject;
		Block block = blockObject.GetComponent<Block>();
		block.Init(matrix);
		block.setDrawable(blockSprites[Random.Range(0, blockSprites.Length)]);
		return block;
	}
}
