/*
 * Exposes three stored settings to the settings page as bindable properties, converting the stored
 * floats to integers. Each get reads storage and each set writes it, with no change notifications.
 */
using System;
using Microsoft.Phone.UserData;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Input;
using GalaSoft.MvvmLight.Command;
using System.Windows;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;

using System.Runtime.CompilerServices;
using Labyrinth.Storage;
using Labyrinth.Model;


namespace Labyrinth.ViewModel
{
	public class SettingsViewModel : ViewModelBase
	{
		public int BallSpeed{
			get{
				// The cast truncates, so a stored 200.7 reads as 200.
				return (int)Labyrinth.Model.Settings.BallSpeed;
			}set{
				Labyrinth.Model.Settings.BallSpeed = value;
			}
		}

		public int BallRestitution{
			get{
				// Restitution is shown as a percentage: 0.2 reads as 20, and setting 45 stores
				// 0.45.
				return (int)(Labyrinth.Model.Settings.BallRestitution*100);
			}set{
				Labyrinth.Model.Settings.BallRestitution = value/100f;
			}
		}

        public String Username
        {
            get
            {
                return Labyrinth.Model.Settings.UserName;
            }
            set
            {
                // Settings.UserName ignores empty names, so the old name stays.
                Labyrinth.Model.Settings.UserName = value;
            }
        }
        
	}
}
