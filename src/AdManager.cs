using GoogleMobileAds.Api;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Các biến được khai báo ở đây sẽ được lưu giá trị trong suốt cả quá trình chơi, 
    /// nên khi cần sử dụng bất kỳ chỗ nào thì gắn vào script là có thể dùng được
    /// </summary>
    public static AdManager Ins;
	/// <summary>
    /// Ngăn AdManager bị hủy khi load sang scene khác
    /// </summary>
    private void Awake()
	{
        // Only the first instance is stored in Ins and kept across scene loads; a later instance,
        // laid out when the scene is loaded again, is destroyed before its Start can run.
        if (Ins == null)
        {
            Ins = this;
            DontDestroyOnLoad(this);
        }
        else
            Destroy(gameObject);
    }
    #endregion

    #region Admob
    [Header("Google Analytics")]
    public string IdGA;
    [Header("Admob")]
    // Id được tạo khi tạo ứng dụng trên trang web Admob
    // Bắt buộc phải có cho cả quảng cáo Interstitial và Banner
    public string AdmobBanner = string.Empty;
    public string AdmobFull = string.Empty;
    public BannerView bannerView;
    public InterstitialAd interstitial;

    /// <summary>
    /// The failure handler is subscribed before the first interstitial load, so even the first
    /// failed load triggers a retry.
    /// </summary>
    void Start() {
        RequestBanner();
        // Tạo Interstitial mới. Dùng AdmobFull vì biến đã lưu giá trị Id của Interstitial Ad
        interstitial = new InterstitialAd(AdmobFull);

        // Đăng ký sự kiện OnAdFailedToLoad để khi quảng cáo không load được thì sẽ kích hoạt cmd này
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        // Bắt đầu load Interstitial
        RequestInterstitial();

        // Cho phép ứng dụng có thể thực hiện báo cáo thông tin về GG Analytics
        GA.Instance.InitAnalytics(IdGA);
    }

	/// <summary>
    /// Để cho nhanh nếu không phân biệt loại quảng cáo (Rewarded hay Interstitial)
    /// thì sử dụng hàm này
    /// </summary>
    public void ShowFull()
	{
        // Check xem interstitial đã load lên chưa
        if (interstitial.IsLoaded())
        {
            // Hiện lên Ad và load lại cho câu sau
            interstitial.Show();
            // A shown InterstitialAd loads no other ad, so a new one is made and loaded right after
            // showing, with the failure handler from Start, and the next ShowFull call can find an
            // ad ready.
            interstitial = new InterstitialAd(AdmobFull);
            interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            RequestInterstitial();
        }
        else
            RequestInterstitial();
    }

    private void RequestBanner()
    {
        // Tạo banner full màn hình và để ở vị trí bottom
        // Muốn tùy chỉnh kích cỡ màn hình thì thay 2 biến AdSize và AdPosition
        bannerView = new BannerView(AdmobBanner, AdSize.SmartBanner, AdPosition.Bottom);

        // Đăng ký sự kiện AdFailToLoad
        bannerView.OnAdFailedToLoad += HandleBannerFailToLoad;
        // Bắt đầu load Banner
        bannerView.LoadAd(new AdRequest.Builder().Build());
        // show lên
        bannerView.Show();
    }

    // Trả về status load không thành công
    private void HandleBannerFailToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // load lại lần khác
        bannerView.LoadAd(new AdRequest.Builder().Build());
        // Each failure starts another load at once, so retries continue for as long as loads keep
        // failing.
        bannerView.Show();
    }
    /// <summary>
    /// This needs the interstitial created in Start. Calling it earlier finds interstitial null.
    /// </summary>
    public void RequestInterstitial()
    {
        // Bắt đầu load Interstitial. Dùng AdRequest.Builder() để build lại quảng cáo khi cần
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    // Trả về status load không thành công
    private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // Gọi lại cmd Load để load lại quảng cáo.
        RequestInterstitial();
    }

    #endregion
}
