/*
 * Wraps the Tapjoy ad-offer service as a component instance, with fields for retry counts, the
 * init state, a placement name and an account id. As shown, IsConnect always reports false and the
 * lifecycle hooks do nothing. Show only broadcasts a false result.
 */
using Cyterix;

public class TapjoyService : InstanceService<TapjoyService>
{
  public MobileSdkPlugin.OnAdActionResultFunPtr OnTapjoyActionFinishHandle; //广告消息广播;
  
  private int mReconnectLimit = 3; //重尝试次数
  private int mReconnectTimes = 3; //尝试次数
  private bool mIsTapjoyInit = false; //是否已初始化
  private string mWaitDisplayPlacementName = ""; //显示的节点名
  private int mAccountId = -1; //账号Id

  //是否连接完毕,完成初始化
  public bool IsConnect
  {
    get
    {
      return false;
    }
  }

  //构造函数;
  protected override void OnConstructor()
  {
    
  }

  //初始化回调函数;
  protected override void OnInit()
  {
    
  }

  //销毁事件;
  protected override void OnCompDestroy()
  {
  }

  //刷新函数;
  protected override void OnUpdate(float dt)
  {
  }

  //设置倍率,到Tapjo网站后台去获取;
  public void SetMultiplier(float rate = 1)
  {

  }

  //使用Tapjoy功能;
  public void Show(int account_id, string placementName, MobileSdkPlugin.OnAdActionResultFunPtr callback)
  {
    // Only the broadcast handler hears the result, always false, and nothing happens when no
    // handler is attached.
    if (OnTapjoyActionFinishHandle != null) OnTapjoyActionFinishHandle(false);
  }
} //class TapjoyService
