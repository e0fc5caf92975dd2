/*
 * Maps rows of dbo.Targets to objects for LINQ to SQL. RepositoryDataContext exposes them as
 * Targets, and the console reads them to fill its scope drop-downs. Each column property reads and
 * writes a private field named in its attribute's Storage. A setter raises PropertyChanging before
 * a real change and PropertyChanged after it, which lets a tracking context note the edit. Setting
 * an equal value raises nothing.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace WelvaLix.EnterpriseVariables
{
	/// <summary>
	/// LINQ to SQL mapping for dbo.Targets: the environment scope of an application deployed on a machine.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Targets")]
	public class Target : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared argument with an empty name is raised for every PropertyChanging, so no
		/// property name is reported before a change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _id;
		
		private string _name;
		
		private string _deployedApplicationFullName;
		
		private System.Nullable<int> _scope;
		
		public Target()
		{
		}
		
		/// <summary>
		/// The primary key, which a data context uses to tell loaded rows apart.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", DbType="VarChar(128) NOT NULL", CanBeNull=false)]
		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				if ((this._name != value))
				{
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("name");
				}
			}
		}
		
		/// <summary>
		/// Nullable. The console skips null names when it lists application scopes.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_deployedApplicationFullName", DbType="VarChar(512)")]
		public string deployedApplicationFullName
		{
			get
			{
				return this._deployedApplicationFullName;
			}
			set
			{
				if ((this._deployedApplicationFullName != value))
				{
					this.SendPropertyChanging();
					this._deployedApplicationFullName = value;
					this.SendPropertyChanged("deployedApplicationFullName");
				}
			}
		}
		
		/// <summary>
		/// Nullable. The console skips targets without a scope when it lists environment scopes.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_scope", DbType="Int")]
		public System.Nullable<int> scope
		{
			get
			{
				return this._scope;
			}
			set
			{
				if ((this._scope != value))
				{
					this.SendPropertyChanging();
					this._scope = value;
					this.SendPropertyChanged("scope");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before the field is assigned, with the shared empty-name argument.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Called after the field is assigned, with the name of the changed property.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
