/// <summary>
/// Holds one purchasable item parsed from a JSONObject, with its store price taken from an attached
/// GoogleSkuInfo.
/// </summary>
public class ProductData {
	public enum ProductType {	//item_codeのtypeと完全一致
		energy,
		good_feeling,
	}

	public string id;			//item_code_id
	public string product_id;	//item_code
	public ProductType product_type;
	public string recovery_value;		// recovery
	public GoogleSkuInfo sku;

	public ProductData (JSONObject data) {
		this.id = data["id"].str;
		// The id may arrive as a string or a number. A numeric 3 has a null str and becomes "3".
		if(this.id == null){ this.id = data["id"].n.ToString(); }
		this.product_id = data["product_id"].str;
		// The type text must match an enum name exactly, or Enum.Parse throws.
		this.product_type = (ProductType)System.Enum.Parse(typeof(ProductType), data["type"].str);
		this.recovery_value = data["value"].str;
		if(this.recovery_value == null){ this.recovery_value = data["value"].n.ToString(); }
	}

	public string GetPriceText () {
		// sku must be assigned before this call.
		return sku.price;
	}

	public override string ToString () {
		return string.Format("<product data> id={0} product_id={1} product_type={2} recovery_value={3}", id, product_id, product_type, recovery_value);
	}
}
