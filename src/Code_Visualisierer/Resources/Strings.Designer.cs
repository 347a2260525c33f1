namespace Code_Visualisierer.Resources;

using System.Globalization;
using System.Resources;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[System.Diagnostics.DebuggerNonUserCodeAttribute()]
public class Strings {
    
    private static ResourceManager resourceMan;
    
    private static CultureInfo resourceCulture;

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Strings() {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager {
        get {
            if ((resourceMan == null)) {
                resourceMan = new ResourceManager("Code_Visualisierer.Resources.Strings", typeof(Strings).Assembly);
            }
            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }

    public static string BetriebsartCheckBox {
        get {
            return ResourceManager.GetString("BetriebsartCheckBox", resourceCulture);
        }
    }

    public static string BetriebsartCheckBox_Tooltip {
        get {
            return ResourceManager.GetString("BetriebsartCheckBox_Tooltip", resourceCulture);
        }
    }

    public static string CopySTToClipboard {
        get {
            return ResourceManager.GetString("CopySTToClipboard", resourceCulture);
        }
    }


    public static string DiagramPopupSaveButton {
        get {
            return ResourceManager.GetString("DiagramPopupSaveButton", resourceCulture);
        }
    }

    public static string Disclaimer_Title {
        get {
            return ResourceManager.GetString("Disclaimer_Title", resourceCulture);
        }
    }

    public static string DisclaimerButton {
        get {
            return ResourceManager.GetString("DisclaimerButton", resourceCulture);
        }
    }

    public static string DisclaimerWindow_Message {
        get {
            return ResourceManager.GetString("DisclaimerWindow_Message", resourceCulture);
        }
    }

    public static string DisclaimerWindow_Ok {
        get {
            return ResourceManager.GetString("DisclaimerWindow_Ok", resourceCulture);
        }
    }

    public static string DisclaimerWindow_Title {
        get {
            return ResourceManager.GetString("DisclaimerWindow_Title", resourceCulture);
        }
    }

    public static string DrawAll_NoSelecting_Message {
        get {
            return ResourceManager.GetString("DrawAll_NoSelecting_Message", resourceCulture);
        }
    }
    
    public static string DrawAllButton {
        get {
            return ResourceManager.GetString("DrawAllButton", resourceCulture);
        }
    }

    public static string DrawSelection_NoSelecting_Message {
        get {
            return ResourceManager.GetString("DrawSelection_NoSelecting_Message", resourceCulture);
        }
    }

    public static string DrawSelectionButton {
        get {
            return ResourceManager.GetString("DrawSelectionButton", resourceCulture);
        }
    }


    public static string HelpButton {
        get {
            return ResourceManager.GetString("HelpButton", resourceCulture);
        }
    }

    public static string OpenProjectBtn {
        get {
            return ResourceManager.GetString("OpenProjectBtn", resourceCulture);
        }
    }

    public static string PopupWindowTitle {
        get {
            return ResourceManager.GetString("PopupWindowTitle", resourceCulture);
        }
    }

    public static string ProcessProjectBtn {
        get {
            return ResourceManager.GetString("ProcessProjectBtn", resourceCulture);
        }
    }

    public static string SaveToButton {
        get {
            return ResourceManager.GetString("SaveToButton", resourceCulture);
        }
    }
}
