/*
 * Wraps Unity IAP for a single non-consumable ad-removal product on the Apple store. Setup creates
 * the lazy singleton at load time, and its constructor starts store initialization with itself as
 * the listener. OnInitialized then stores the controller and extensions that purchase, restore and
 * lookup calls use. Purchase and restore set inPurchasing and show the loading view; the success,
 * failure or restore callbacks hide it again. A successful purchase marks the user as paid and
 * hides the banner.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPHelper :  IStoreListener
{
	public class ItemInfo
	{
		public int index;
		public string productID;
		public int getNumber;
		public float cost;
		public string nameID;
	}


    
    static IAPHelper _instance = null;

	public static IAPHelper Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new  IAPHelper();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Runs after the first scene loads, so store initialization starts without any scene object
	/// requesting it.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	public static void Setup()
	{
		var instance = Instance;
	}

	public static bool paidUser
	{
		get
		{
			return PlayerPrefs.GetInt("paid_user",0) == 1;
		}
		
		set
		{
			PlayerPrefs.SetInt("paid_user" , value?1:0);
		}
	}
     
    private IStoreController controller;
     
    private IExtensionProvider extensions;

    public static bool inPurchasing = false;
    public static event System.Action onInitlized;
 
    public  IAPHelper()
    {
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        IDs ids = new IDs();
        // Maps the store-side product id to the internal id "removead", which the rest of the code
        // uses.
        ids.Add("com_elvilia_klotski_removead", new string[]
        {
            AppleAppStore.Name
        });

        builder.AddProduct("removead",ProductType.NonConsumable,ids);
        UnityPurchasing.Initialize(this , builder);
    }   
 
    public void Recover()
    {
    	// Requires OnInitialized to have run, because extensions is unset before then. The
    	// callback hides the loading view whether or not the restore succeeded.
    	inPurchasing = true;
		LoadingView.Show();
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool obj)=>{
        	LoadingView.Hide();
        	inPurchasing = false;
        });
    }

    public void LaunchProduct(string productID)
    {
    	inPurchasing = true;
    	LoadingView.Show();
        // The result arrives later through ProcessPurchase or OnPurchaseFailed.
        controller.InitiatePurchase(productID);
    }
 
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        
        if(onInitlized != null)
        {
        	onInitlized.Invoke();
        }
    }

    public bool isAvailable
    {
    	get
    	{
    		return controller != null;
    	}
    }
 
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }
 
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    	LoadingView.Hide();
		PageDialog dialog = UISceneManager.current.FindUIByName("PageDialog").GetComponent<PageDialog>();
        dialog.text.text = ULocalization.Localize.GetValue("purchase_failed");
		UISceneManager.current.ToPageAdditive("PageDialog");
        inPurchasing = false;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
    	// Every product processed here sets paidUser, and restored transactions are also delivered
    	// here. Returning Complete tells the store the purchase is finished.
    	LoadingView.Hide();

		PageDialog dialog = UISceneManager.current.FindUIByName("PageDialog").GetComponent<PageDialog>();
		dialog.text.text = ULocalization.Localize.GetValue("purchase_success");
		UISceneManager.current.ToPageAdditive("PageDialog");
        string id = e.purchasedProduct.definition.id;

        paidUser = true;
        ADController.HideBanner();

        //统计
        Umeng.GA.Pay((double)e.purchasedProduct.metadata.localizedPrice,Umeng.GA.PaySource.AppStore,1);


        inPurchasing = false;
        return PurchaseProcessingResult.Complete;
    }

    public Product FindProduct(string id)
    {
    	// Returns null until the store has initialized.
    	if(controller == null)
			return null;
		var product = controller.products.WithID(id);
		return product;
    }
}
