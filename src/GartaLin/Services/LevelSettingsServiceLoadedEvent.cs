/*
 * Empty class whose type alone serves as an event signal, like the other empty event classes in
 * this namespace.
 */
using UnityEngine;
using uFrame.Kernel;
using uFrame.MVVM.ViewModels;
using uFrame.MVVM.Views;
using uFrame.MVVM.Services;
using RSG;
using UniRx;
using uFrame.MVVM;
using uFrame.Serialization;
using Newtonsoft.Json;
using System.Xml.Serialization;
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class LevelSettingsServiceLoadedEvent
    {
    }
}
