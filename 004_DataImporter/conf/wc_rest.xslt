<?xml version="1.0" encoding="utf-8"?>
<!-- Windchill REST (saved search and REST query): the answer, as XML /root/element/items, becomes
     key=value lines, each object closed by a line "-". The object's id (OR:...) asks the
     visualization service for its thumbnail. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/">
    <xsl:for-each select="root/element/items">
      <xsl:text>name=</xsl:text><xsl:value-of select="normalize-space(attributes/name)"/><xsl:text>&#10;</xsl:text>
      <xsl:for-each select="attributes/number | attributes/material">
        <xsl:text>p:</xsl:text><xsl:value-of select="local-name()"/><xsl:text>=</xsl:text><xsl:value-of select="normalize-space(.)"/><xsl:text>&#10;</xsl:text>
      </xsl:for-each>
      <xsl:if test="normalize-space(id) != ''">
        <xsl:text>thumbnail=</xsl:text><xsl:value-of select="normalize-space(id)"/><xsl:text>&#10;</xsl:text>
      </xsl:if>
      <xsl:text>-&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
