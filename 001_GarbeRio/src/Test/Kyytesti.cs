/*
 * Holds a name, an effect value and an id behind virtual properties that read and write the
 * protected fields directly; the two-argument constructor leaves the id at 0.
 */
namespace Test {

	public class Kyytesti {
		protected string _name;
		protected int _effect;
		protected int _id;

		public Kyytesti() {
		}

		public Kyytesti(string name, int effect) {
			_name = name;
			_effect = effect;
		}

		public virtual int _ID {
			get { return _id; }
			set { _id = value; }
		}

		public virtual string _Name {
			get { return _name; }
			set { _name = value; }
		}

		public virtual int _Effect {
			get { return _effect; }
			set { _effect = value; }
		}
	}
}
