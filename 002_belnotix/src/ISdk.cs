using System;
using UnityEngine;

public interface ISdk
{
	/// <summary>
	/// The callback must be passed here before login, since login results come back through it.
	/// </summary>
	void NdInit(ISdkCallBack cb);
	bool IsSupported { get; }

	PlatformSimpleInfo GetPlatformInfo();

	void ClearLoginInfo();
	void StartLogin();

	SdkLoginInfo GetLoginInfo();

	void NdLogin();
	void NdLoginEx();
	
	// 显示悬浮按钮
	void NdShowToolBar(int point);
	
	// 隐藏悬浮按钮
	void NdHideToolBar();
	
	// 显示暂停界面
	void NdPause();
	
	void LsNdShowBBs();
	void LsNdShowCenter();

	bool IsLogined();

    int getCurrentLoginState();

    string loginUin();

    string sessionId();

    string nickName();
    //下载游戏资源
    int DownloadNewVersion(string url);
    //登出当前帐号
    int NdLogout(int param);
    
    //做请求充值货币接口调用(用来方便渠道发布使用,其他的不调不影响使用shopping)
    void NdPay();


    //做请求充值货币接口调用(用来方便服务器在登录时把服务器id传给sdk)
    void NdInitServerId(string id);
    /// <summary>
    /// 同步普通充值
    /// </summary>
    /// <param name="productId">商品id</param>
    /// <param name="productName">商品名</param>
    int NdUniPay(string cooOrderSerial, string productId, string productName,
            float productPrice, int productCount, string payDescription);
    /// <summary>
    /// 异步调用充值Api
    /// </summary>
    int NdUniPayAsyn(String cooOrderSerial, string productId,
           string productName, float productPrice, int productCount,
           string payDescription);
    /// <summary>
    /// 不指定金额的充值，没有数量选择
    /// </summary>
    int NdUniPayForCoin(string cooOrderSerial, int needPayCoins, string payDescription);

    /// <summary>
    /// 请求指定充值金额，增加数量选择
    /// </summary>
    int NdUniPaySpec(string cooOrderSerial, string productId, string productName, float productPrice, int productCount, string payDescription);
    /// <summary>
    /// 做一个通用的接口调用，方便实现一些叠加功能。
    /// </summary>
    void CallGlobalApI(String func, String msg);
    
    /// <summary>
    /// 做一个通用的接口调用，可多参数，返回bool
    /// </summary>
    bool CallGlobalApIBool(String func, params object[] msg);
    
	/// <summary>
	/// Same generic call as CallGlobalApIBool, but returns an int.
	/// </summary>
	int CallGlobalApIInt(String func, params object[] msg);
	
    /// <summary>
    /// 做一个通用的接口调用，可多参数，返回string
    /// </summary>
    string CallGlobalApIString(String func, params object[] msg);
}

/// <summary>
/// All results of logins, promotions, dialogs and account binding come back through these methods
/// rather than as return values.
/// </summary>
public interface ISdkCallBack
{
	/// <summary>
	/// 登录成功
	/// </summary>
	void LoginSuccess(string accoount, string token, string pid);
	/// <summary>
	/// 登录退出
	/// </summary>
	void LoginOut(string str);
	/// <summary>
	/// 获取推广APP促销信息的返回函数
	/// </summary>
	/// <param name="getOriginalJson">促销内容</param>
	/// <param name="itemtype">推广APP类型</param>
	/// <param name="getSignature">签名信息</param> 
	void getPromotionsBack(string getOriginalJson, string itemtype, string getSignature);
	/// <summary>
	///  消耗促销奖励的回调函数
	/// </summary>
	/// <param name="getOriginalJson">消耗人信息（渠道，id,name）</param>
	/// <param name="itemtype">推广APP类型</param>
	/// <param name="getSignature">签名信息</param> 
	void consumPromotionsOK(string getOriginalJson, string itemtype, string getSignature);
	/// <param name="context">isSDK 模式｛"aoto_login"=1｝</param>
	/// <param name="btn_index">－1 为显示｝</param>
	void OnDialogResult(string context, int btn_index);
	/// <summary>
	///  获得facebook的uername 和password
	/// </summary>
	/// <param name="context">usernamepassword</param>
	void getFacebookInfo(string context);
	
	/// <summary>
	/// addFacebook friend 成功
	/// </summary>
	/// <param name="context">true:同意添加好友</param>
	void AddFacebookFriendOk(string context);
	
	/// <summary>
	/// Google账号绑定的回调
	/// </summary>
	void getsubmitGoogleCallback(string context);
}
