/*
 * Starts the app with MainView as its root page and logs each lifecycle callback to the console.
 * The static DRARERIA class is the global access point for shared services: the version string,
 * the platform IDevice, the database layer, the session and the REST methods. Each one is created
 * on the first read of its property and then kept for the rest of the run. The getters take no
 * lock, so two threads reading at once could each build an instance.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using DRARERIA.Views;
using DRARERIA.DataModels;

namespace DRARERIA
{
    public partial class App : Application
    {
        public App()
        {
            Console.WriteLine("App initializing");

            // Loads the XAML resources. The session's field initializer reads
            // Application.Current.Resources, so Session must not be touched before this runs.
            InitializeComponent();

            MainPage = new MainView();

            Console.WriteLine("App done initializing");
        }

        protected override void OnStart()
        {
            Console.WriteLine("App OnStart");
        }

        protected override void OnSleep()
        {
            Console.WriteLine("App OnSleep");
        }

        protected override void OnResume()
        {
            Console.WriteLine("App OnResume");
        }
    }

    public static class DRARERIA
    {
        static string _version;
        public static string Version
        {
            get
            {
                if ((_version == null) || (_version.Length <= 0))
                {
                    _version = "v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }

                return _version;
            }
        }

        // members
        static IDevice _device;
        public static IDevice Device
        {
            get
            {
                if (_device == null)
                {
                    // A null result is not cached, so each read repeats the lookup.
                    _device = Xamarin.Forms.DependencyService.Get<IDevice>();
                }
                return _device;
            }
        }


        static CORADAL _dal;
        public static CORADAL Dal
        {
            get
            {
                if (_dal == null)
                {
                    _dal = new CORADAL();
                }

                return _dal;
            }
        }


        static DRARERIASession _session;
        public static DRARERIASession Session
        {
            get
            {
                if (_session == null)
                {
                    _session = new DRARERIASession();
                }

                return _session;
            }
        }


        static RestAPI.CRACMethods _cRACMethods;
        public static RestAPI.CRACMethods CRACMethods
        {
            get
            {
                if (_cRACMethods == null)
                {
                    _cRACMethods = new RestAPI.CRACMethods();
                }

                return _cRACMethods;
            }
        }
    }
}
