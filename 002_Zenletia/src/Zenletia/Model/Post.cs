/*
 * Model for a post with sender, send time, title and message, category and type, Goods
 * attachments, world number, and a persistent flag with remaining seconds.
 */
using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Model {
	public class Post {

		public string postCategory { get; set; } // FRIENDS_OR_ADMIN FRIENDS ADMIN
		public string title	{get;set;}
		public string message { get; set;  }
		public string postId { get; set; }
		public PostType postType { get; set; }
		public LineUser sender { get; set; }
		public long sendDtm { get; set; }
		public bool persistent;
		public long remainSeconds;
        public int worldNum { get; set; }
		public List<Goods> postAttachments { get;set; }
    }
}
