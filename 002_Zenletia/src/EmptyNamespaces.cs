// Namespaces of the game that its files name in a `using` but that hold no type.
namespace ZentazoGameObjectExtension {}
namespace Solvilin {}
namespace ZenletiaSDK.Extensions {}
namespace ConsoleJsonMapper {}
namespace Assets.Scripts.Common {}
namespace UI {}
namespace ZenleTia.Support.Controller {}
namespace Zenletia.Core {}
namespace Zenletia.GamePlay {}
namespace Zenletia.Events {}
namespace Zenletia.Event {}
namespace Zenletia.Messages {}
namespace Zenletia.Model.Enum {}
namespace Zenletia.UnityUtility {}
namespace Zenletia.Common.Layouts {}
namespace Zenletia.Centralized.Characters {}
namespace Valrinor.Audio {}
