/*
 * Holds a name, description, power, an integer named _qwe and an id, each behind a virtual
 * property that reads and writes its protected field directly.
 */
namespace Test {

	public class Testitaulu {
		protected string _name;
		protected string _desc;
		protected int _power;
		protected int _qwe;
		protected int _id;

		public Testitaulu() {
		}

		/// <summary>
		/// Sets every field but _id, which stays 0 until _ID is assigned.
		/// </summary>
		public Testitaulu(string name, string desc, int power, int qwe) {
			_name = name;
			_desc = desc;
			_power = power;
			_qwe = qwe;
		}

		public virtual int _ID {
			get { return _id; }
			set { _id = value; }
		}

		public virtual string _Name {
			get { return _name; }
			set { _name = value; }
		}

		public virtual string _Desc {
			get { return _desc; }
			set { _desc = value; }
		}

		public virtual int _Power {
			get { return _power; }
			set { _power = value; }
		}

		public virtual int _Qwe {
			get { return _qwe; }
			set { _qwe = value; }
		}
	}
}
