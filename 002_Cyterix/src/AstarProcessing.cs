using UnityEngine;


// 在Unity中會把 namespace AstarProcessing 自動當做內建的資料夾路徑導致Code中的namespace AstarProcess{}無法通過
// 所以就把 namespace 改這樣 這class宣告也只好改名 用原本的名字會衝突呀
/// <summary>
/// 後處理用的演算法運算集合
/// </summary>
public class AstarProcessing 
{
	// for namespace AstarProcess{ class PostProcess{} }
}
