/*
 * Serializable data for placed park pieces. Jib holds prefab and placement ids, a transform and
 * material ids. JibListForJson wraps a JJ list inside an object that also carries an int.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Jib
{
	public int idPrefab;	//ボックス. レール. ステージ. 
	public int idDeploy;	//その配置ID 0:スロープ 1:ボックス.. エディタの場合 2:エッジ 3:見る
	public Vector3 pos;		//位置
	public Vector3 rot;		//向き
	public Vector3 sca;		//大
	public int idMatBank;
	public int idMatEdge;
	public int idMatRail;
	public int idMatContainer;
}

[System.Serializable]
public class JJ
{
	public int a;
	public int b;
	public string c;
	public string d;
	public string e;
	public int f;
	public int g;
	public int h;
	public int i;
}

[System.Serializable]
public class JibListForJson
{
	public int idmg;
	public List<JJ> parkInfo;
}
